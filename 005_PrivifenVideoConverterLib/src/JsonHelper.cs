/*
 * Holds the System.Text.Json options shared by serializing MediaProperties and by parsing probe
 * output, together with the value converters. Settings registers the TimeSpan and ISO date
 * converters, so durations travel as clock strings and dates as round-trip ISO text.
 */
using Privifen.VideoConverterLib.Models;

namespace Privifen.VideoConverterLib;

public static class MediaPropertiesExtensions
{
    public static string ToJson(this MediaProperties self) => System.Text.Json.JsonSerializer.Serialize(self, Converter.Settings);
}

internal static class Converter
{
    /// <summary>
    /// General defaults match property names exactly as declared, case-sensitively.
    /// </summary>
    public static readonly System.Text.Json.JsonSerializerOptions Settings = new(System.Text.Json.JsonSerializerDefaults.General)
    {
        Converters =
                {
                    new TimeSpanConverter(),
                    IsoDateTimeOffsetConverter.Singleton,
                },
    };
}

internal class ParseLongConverter : System.Text.Json.Serialization.JsonConverter<long>
{
    public override bool CanConvert(Type t) => t == typeof(long);

    /// <summary>
    /// Accepts only a JSON string of digits, so "1234" reads as 1234. A bare number token makes
    /// GetString throw, and text that does not parse throws.
    /// </summary>
    public override long Read(ref System.Text.Json.Utf8JsonReader reader, Type typeToConvert, System.Text.Json.JsonSerializerOptions options)
    {
        long l;
        if (long.TryParse(reader.GetString(), out l))
        {
            return l;
        }
        throw new Exception("Cannot unmarshal type long");
    }

    /// <summary>
    /// Writes the value as a quoted string, the same shape Read expects.
    /// </summary>
    public override void Write(System.Text.Json.Utf8JsonWriter writer, long value, System.Text.Json.JsonSerializerOptions options) =>
        System.Text.Json.JsonSerializer.Serialize(writer, value.ToString(), options);

    public static readonly ParseLongConverter Singleton = new ParseLongConverter();
}

public class TimeSpanConverter : System.Text.Json.Serialization.JsonConverter<TimeSpan>
{
    private readonly string serializationFormat;

    public TimeSpanConverter(string serializationFormat)
    {
        // A null format falls back to hours, minutes, seconds and milliseconds, so 1 h 2 min 3.5 s
        // is written as "01:02:03.500".
        this.serializationFormat = serializationFormat ?? @"hh\:mm\:ss\.fff";
    }

    public TimeSpanConverter()
        : this(null) { }

    public override TimeSpan Read(ref System.Text.Json.Utf8JsonReader reader, Type typeToConvert, System.Text.Json.JsonSerializerOptions options)
    {
        // Parsing ignores the write format and uses general TimeSpan parsing. A JSON null gives a
        // null string, and Parse throws.
        return TimeSpan.Parse(reader.GetString()!);
    }

    public override void Write(System.Text.Json.Utf8JsonWriter writer, TimeSpan value, System.Text.Json.JsonSerializerOptions options)
    {
        writer.WriteStringValue(value.ToString(serializationFormat));
    }
}

internal class IsoDateTimeOffsetConverter : System.Text.Json.Serialization.JsonConverter<DateTimeOffset>
{
    public override DateTimeOffset Read(ref System.Text.Json.Utf8JsonReader reader, Type typeToConvert, System.Text.Json.JsonSerializerOptions options) =>
        DateTimeOffset.Parse(reader.GetString()!, System.Globalization.CultureInfo.InvariantCulture);

    /// <summary>
    /// The "o" format writes ISO 8601 with the offset and fractional seconds, which Read parses
    /// back with the invariant culture.
    /// </summary>
    public override void Write(System.Text.Json.Utf8JsonWriter writer, DateTimeOffset value, System.Text.Json.JsonSerializerOptions options) =>
        writer.WriteStringValue(value.ToString("o", System.Globalization.CultureInfo.InvariantCulture));

    public static readonly IsoDateTimeOffsetConverter Singleton = new IsoDateTimeOffsetConverter();
}
