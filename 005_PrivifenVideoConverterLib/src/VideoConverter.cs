using Privifen.VideoConverterLib.Models;
using Instances;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace Privifen.VideoConverterLib
{
	/// <summary>
	/// Builds encoder command lines from ExternalSettings and runs the encoder as a child process,
	/// raising events for progress, header text, status and errors. The one-argument-set
	/// ConvertVideoFile overload reads the MediaProperties stored by the last analysis, so
	/// instances are not meant for concurrent conversions.
	/// </summary>
	public class VideoConverter
	{
		public const int Max8KWidth = 8192;
		/// <summary>
		/// 8192 x 4320 = 35,389,440. Only the width limit is used in this file, to decide when a
		/// very wide source is sliced.
		/// </summary>
		public const int Max8KPixels = 35389440; //8192 * 4320

		public static string ProductName { get; set; } = "Privifen Video Converter";

		/// <summary>
		/// MediaPropertie from the last video that was converter
		/// </summary>
		MediaProperties mediaProperties;

		/// <summary>
		/// Extensions include the leading dot and are lower case, so a caller comparing against
		/// Path.GetExtension output needs a case-insensitive comparison.
		/// </summary>
		public static IReadOnlyCollection<string> VideoFileExtensions { get; private set; } =
		[".mp4",".mov",".avi",".mkv",".mpg",".ts",".webm",".m4v",".flv",".wmv",".vob",".ogg",".rm",".swf",];

		/// <summary>
		/// Defaults to ffmpeg.exe and ffprobe.exe beside the application. A supplied path is used
		/// only when it is non-empty and the file exists; otherwise it is ignored without any
		/// error.
		/// </summary>
		public VideoConverter(string ffmpegPath = null, string ffprobePath = null)
		{
			_ffmpegPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "ffmpeg.exe");
			_ffprobePath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "ffprobe.exe");

			// Use custom paths if provided and valid
			if (!string.IsNullOrEmpty(ffmpegPath) && File.Exists(ffmpegPath))
				_ffmpegPath = Path.GetFullPath(ffmpegPath);
			if (!string.IsNullOrEmpty(ffprobePath) && File.Exists(ffprobePath))
				_ffprobePath = Path.GetFullPath(ffprobePath);
		}

		/// <summary>
		/// Fired when the duration, which is the max progress, is determined
		/// </summary>
		public event EventHandler<ProgressEventArgs> ProgressChanged;

		/// <summary>
		/// Fires when the video is converting and the current frame number changes
		/// </summary>
		public event EventHandler<FrameProgressEventArgs> FrameProgressChanged;

		/// <summary>
		/// Fires when informational text is sent from FFmpeg before the tasks begins
		/// </summary>
		public event EventHandler<HeaderEventArgs> HeaderChanged;

		/// <summary>
		/// Fires when the text needs to be displayed in the UI
		/// </summary>
		public event EventHandler<StatusEventArgs> StatusChanged;

		/// <summary>
		/// Fires when FFmpeg fails for some unexpected reason
		/// </summary>
		public event EventHandler<ErrorMessageEventArgs> ErrorMessageChanged;

		/// <summary>
		/// Fired when ConvertVideoFile encounters an error.
		/// </summary>
		public event EventHandler<TelemetryEventArgs> TelemetryChanged;

		/// <summary>
		/// Performes necessary analysis then starts the converion process
		/// </summary>
		/// <param name="sourceFile"></param>
		/// <param name="destinationFile"></param>
		/// <param name="deleteSourceFile"></param>
		/// <param name="settings"></param>
		/// <returns></returns>
		public async Task<VideoFileInfo> ConvertVideoFile(string sourceFile, string destinationFile, bool deleteSourceFile, ExternalSettings settings, CancellationToken token = default)
		{
			// The helper's probe path is static, so this assignment affects every converter in the
			// process, not just this instance.
			MediaPropertiesHelper.FFprobePath = _ffprobePath;
			//save the MediaProperties for future use
			mediaProperties = await MediaPropertiesHelper.AnalyseAsync(sourceFile, token).ConfigureAwait(false);

			// Passed by ref because the builder may run its own analysis and replace the stored
			// properties when they are null.
			var args = BuildConvertArguments(sourceFile, destinationFile, settings, ref mediaProperties);
			return await ConvertVideoFile(_ffmpegPath, args, sourceFile, deleteSourceFile, settings, token).ConfigureAwait(false);
		}

		/// <summary>
		/// Preforms the conversion
		/// </summary>
		/// <param name="ffmpegPath"></param>
		/// <param name="arguments"></param>
		/// <param name="sourceFile"></param>
		/// <param name="deleteSourceFile"></param>
		/// <param name="settings"></param>
		/// <param name="token"></param>
		/// <returns></returns>
		public async Task<VideoFileInfo> ConvertVideoFile(string ffmpegPath, string arguments, string sourceFile, bool deleteSourceFile, ExternalSettings settings, CancellationToken token)
		{
			var info = new VideoFileInfo()
			{
				StartTime = DateTime.Now,
				Command = arguments,
				Status = "Starting...",
				MediaProperties = mediaProperties,
			};

			// The blocking conversion loop runs on a pool thread. If the token is already
			// cancelled, Task.Run throws before the loop starts and no process is launched.
			await Task.Run(() =>
			{
				ConvertVideoFileTask(ffmpegPath, arguments, sourceFile, deleteSourceFile, settings, info, token);
			}, token);

			// Raised once more after the task so listeners see the final EndTime, Status and
			// Successfull values.
			ProgressChanged?.Invoke(this, new ProgressEventArgs() { Info = info });
			return info;
		}

		/// <summary>
		/// Gets the supported encoders (video codecs)
		/// </summary>
		/// <param name="ffmpegPath">Path to the FFmpeg executable (PortableCodePath)</param>
		/// <returns>An array of supported codecs</returns>
		/// <remarks>
		/// The result array is 0-size if an error occurs.
		/// </remarks>
		public static async Task<string[]> GetSupportedEncoders(string ffmpegPath, CancellationToken token = default)
		{
			var output = new List<string>();
			var errors = new List<string>();

			// Same wait-and-kill pattern as the other encoder queries: output lines are collected
			// by the handlers and parsed only after exit.
			Trace.TraceInformation($"Getting supported encoders with FFmpeg with arguments: -hide_banner -encoders");
			using (Process ffmpegProc = CreateProcess(ffmpegPath, "-hide_banner -encoders", false, AppDomain.CurrentDomain.BaseDirectory))
			{
				// Capture the output and errors
				ffmpegProc.StartInfo.RedirectStandardOutput = true;
				ffmpegProc.StartInfo.RedirectStandardError = true;

				// Wire up the output and error handlers
				ffmpegProc.OutputDataReceived += (s, e) =>
				{
					if (!string.IsNullOrEmpty(e.Data))
					{
						Trace.TraceInformation(e.Data);
						output.Add(e.Data);
					}
				};
				ffmpegProc.ErrorDataReceived += (s, e) =>
				{
					if (!string.IsNullOrEmpty(e.Data))
					{
						Trace.TraceError(e.Data);
						errors.Add(e.Data);
					}
				};

				// Start the process
				ffmpegProc.Start();
				ffmpegProc.BeginOutputReadLine();
				ffmpegProc.BeginErrorReadLine();

				// Wait for the process to exit
				await Task.Run(() =>
				{
					// Polls once a second so cancellation is noticed within about a second. After
					// a kill the loop stops, and ExitCode is then read from the killed process.
					while (!ffmpegProc.HasExited)
					{
						if (token.IsCancellationRequested)
						{
							ffmpegProc.Kill();
							return;
						}
						ffmpegProc.WaitForExit(1000); // Wait in intervals to allow token check
					}
				}, token).ConfigureAwait(false);
				// Lets the output handlers read to the end before the lines are parsed.
				ffmpegProc.WaitForExit();
				// Any non-zero exit, including a kill on cancellation, gives an empty array rather
				// than partial results.
				if (ffmpegProc.ExitCode != 0)
				{
					Trace.TraceError($"FFmpeg process failed with exit code {ffmpegProc.ExitCode}");
					return Array.Empty<string>();
				}

				var codecs = new List<string>();
				foreach (var line in output)
				{
					// Encoder list rows start with a space and a six-character flag column whose
					// first flag is V for video. Characters from index 7 on are the name followed
					// by a description. Example: " V..... libx264 ..." gives "libx264".
					if (line.Length > 7 && line.StartsWith(" V"))
					{
						var text = line.Substring(7).TrimStart();
						var index = text.IndexOf(' ');
						var key = index > 0 ? text.Substring(0, index) : text;
						// Skips the legend row in the header whose name field is "=".
						if (!string.IsNullOrEmpty(key) && !key.Equals("="))
							codecs.Add(key);
					}
				}
				return codecs.ToArray();
			}
		}

		/// <summary>
		/// Gets an encoders supported pixel formats
		/// </summary>
		/// <param name="ffmpegPath"></param>
		/// <param name="encoder"></param>
		/// <returns></returns>
		public static async Task<string[]> GetEncodersPixelFormats(string ffmpegPath, string encoder, CancellationToken token = default)
		{
			var output = new List<string>();
			var errors = new List<string>();
			// Keep only characters that can appear in an encoder name
			var encoderName = new string((encoder ?? string.Empty).Where(c => char.IsLetterOrDigit(c) || c == '_' || c == '-').ToArray());
			var args = $@"-hide_banner -h encoder={encoderName}";
			Trace.TraceInformation("Running FFmpeg with arguments: " + args);
			using (Process ffmpegProc = CreateProcess(ffmpegPath, args, false, AppDomain.CurrentDomain.BaseDirectory))
			{
				// Capture the output and errors
				ffmpegProc.StartInfo.RedirectStandardOutput = true;
				ffmpegProc.StartInfo.RedirectStandardError = true;

				// Wire up the output and error handlers
				ffmpegProc.OutputDataReceived += (s, e) =>
				{
					if (!string.IsNullOrEmpty(e.Data))
					{
						Trace.TraceInformation(e.Data);
						output.Add(e.Data);
					}
				};
				ffmpegProc.ErrorDataReceived += (s, e) =>
				{
					if (!string.IsNullOrEmpty(e.Data))
					{
						Trace.TraceError(e.Data);
						errors.Add(e.Data);
					}
				};

				// Start the process
				ffmpegProc.Start();
				ffmpegProc.BeginOutputReadLine();
				ffmpegProc.BeginErrorReadLine();

				// Wait for the process to exit
				await Task.Run(() =>
				{
					while (!ffmpegProc.HasExited)
					{
						if (token.IsCancellationRequested)
						{
							ffmpegProc.Kill();
							return;
						}
						ffmpegProc.WaitForExit(1000); // Wait in intervals to allow token check
					}
				}, token).ConfigureAwait(false);
				// Lets the output handlers read to the end before the lines are parsed.
				ffmpegProc.WaitForExit();
				if (ffmpegProc.ExitCode != 0)
				{
					Trace.TraceError($"FFmpeg process failed with exit code {ffmpegProc.ExitCode}");
					// On failure stderr is merged into the output, so a pixel-format line written
					// there can still be found.
					output.AddRange(errors); // Optionally include errors in the output
				}
				// The first line whose trimmed text starts with "Supported pixel formats:" wins.
				// The formats after the label are split on spaces, for example "yuv420p yuv444p".
				var line = output.FirstOrDefault(line => line.TrimStart().StartsWith("Supported pixel formats:"));
				if (line != null)
				{
					return line.Replace("Supported pixel formats:", "").Trim().Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
				}
				Trace.TraceWarning("No 'Supported pixel formats' line found for encoder '" + encoder + "'");
				return Array.Empty<string>();
			}
		}

		#region Private
		private readonly string _ffmpegPath;
		private readonly string _ffprobePath;

		/// <summary>
		/// Runs one conversion synchronously and fills info as it goes. Exceptions are never
		/// rethrown: they are reported through TelemetryChanged and ErrorMessageChanged and
		/// returned in the result Status.
		/// </summary>
		ConversionResult ConvertVideoFileTask(string ffmpegPath, string arguments, string sourceFile, bool deleteSourceFile, ExternalSettings settings, VideoFileInfo info, CancellationToken token)
		{
			List<String> outputDataList;
			List<String> errorDataList;
			var result = new ConversionResult { ExitCode = -1, Status = string.Empty, ErrorMsg = string.Empty };
			var status = string.Empty;
			var errorMsg = string.Empty;

			try
			{
				errorDataList = new List<string>();
				outputDataList = new List<string>();
				var exited = false;

				//Force a progress update
				ProgressChanged?.Invoke(this, new ProgressEventArgs() { Info = info });

				// The encoder runs with the source file's folder as its working directory, so a
				// bare input file name in the command resolves there.
				using Process process = CreateProcess(ffmpegPath, arguments, settings.UseShellExecute, Path.GetDirectoryName(sourceFile));
				// need to use Async RunProcess because the events aren't working
				// however, if UseSellExecute is true we have to use the blocking 'RunProcess'
				if (!settings.UseShellExecute)
				{
					// Capture the output and errors
					process.StartInfo.RedirectStandardOutput = true;
					process.StartInfo.RedirectStandardError = true;

					// Wire up the output and error handlers
					process.OutputDataReceived += (s, e) =>
					{
						// Lines are not null-checked here. When the stream closes the handler
						// receives null, which is traced and stored as well.
						Trace.TraceInformation(e.Data);
						outputDataList.Add(e.Data);
					};
					process.ErrorDataReceived += (s, e) =>
					{
						if (!string.IsNullOrEmpty(e.Data))
						{
							// Progress lines start with "frame=". They update info.Frame and fire
							// events but are never added to errorDataList.
							if (e.Data.StartsWith("frame=", StringComparison.Ordinal))
							{
								// Update the frame in the UI
								info.Frame = e.Data;

								// Fire FrameProgressChanged event
								if (TryGetFrameStatus(e.Data, out TimeSpan currentTime))
								{
									FrameProgressChanged?.Invoke(this, new FrameProgressEventArgs()
									{
										CurrentTime = currentTime,
										Frame = e.Data
									});
								}
								else
								{
									FrameProgressChanged?.Invoke(this, new FrameProgressEventArgs()
									{
										Frame = e.Data
									});
								}

								//Force a status update
								ProgressChanged?.Invoke(this, new ProgressEventArgs() { Info = info });
							}
							else
							{
								// Everything on stderr before this prompt is banner and stream
								// information. It is published as the header and then cleared, so
								// errorDataList afterwards holds only the text that follows, which
								// becomes the final status.
								if (e.Data.StartsWith("Press [q] to stop"))
								{
									var h = string.Join("\n", errorDataList);
									info.Header = h;
									HeaderChanged?.Invoke(this, new HeaderEventArgs() { Header = h });
									ProgressChanged?.Invoke(this, new ProgressEventArgs() { Info = info });
									errorDataList.Clear();
								}
								else
								{
									errorDataList.Add(e.Data);
								}
							}
						}
					};

					// Start the process
					process.Start();
					process.BeginOutputReadLine();
					process.BeginErrorReadLine();
				}
				else
				{
					// Do it this way if UseShellExecute=true
					process.Start();
				}

				// This is the message that remains if the loop ends because the
				// MaxConversionMinutes limit passes before the process exits. In that case the
				// process is killed after the loop.
				errorMsg = "Timedout";
				var stats = new Stopwatch();
				var timeout = TimeSpan.FromMinutes(settings.MaxConversionMinutes);
				stats.Start();
				while (stats.Elapsed < timeout && !exited)
				{
					if (process.HasExited)
					{
						exited = true;
						// Lets the output handlers deliver the last lines before they are joined.
						process.WaitForExit();
						status = string.Join("\n", errorDataList);
						// Status text is sent to the UI only for a non-zero exit code.
						if (process.ExitCode != 0) //don't update the status bar
						{
							StatusChanged?.Invoke(this, new StatusEventArgs() { Status = status });
						}

						// On exit code 0 this can delete the source file, so the deletion happens
						// before the duration is added to the message.
						errorMsg = ProcessExitCode(process.ExitCode, deleteSourceFile, sourceFile);
						// Calculate the duration
						if (info != null)
						{
							info.Successfull = process.ExitCode == 0; //because VLC doesn't like to preview certain files and stops working if we revert back to the original file
							info.Status = status;
							info.EndTime = DateTime.Now;
							var elapsed = info.EndTime - info.StartTime;
							errorMsg += $" Duration={elapsed}";
						}
					}
					else
					{
						if (token.IsCancellationRequested)
						{
							errorMsg = "Stopped in UI";
							exited = true;
							process.Kill();
							break;
						}

						// Give some timeslice, 1 seconds
						process.WaitForExit(1000);
					}
				}
				
				// A process still running when the time limit passed is ended, and a killed one is
				// waited for, so its exit code can be read.
				if (!exited)
				{
					process.Kill();
				}
				process.WaitForExit();
				result.ExitCode = process.ExitCode;
				result.Status = status;
				result.ErrorMsg = errorMsg;
				process.Close();
				// Short pause after Close, presumably so the output handlers can run before the
				// message event fires.
				Thread.Sleep(100);

				ErrorMessageChanged?.Invoke(this, new ErrorMessageEventArgs() { ErrorMessage = errorMsg });
			}
			catch (Exception exc)
			{
				Trace.TraceError(exc.ToString());

				// Give some telemetry
				TelemetryChanged?.Invoke(this, new TelemetryEventArgs()
				{
					Message = exc.Message,
					SourceFile = sourceFile,
					Arguments = arguments,
					Exception = exc
				});

				// Trying to get the most exposive message possible
				status = exc.Message;
				if (exc.InnerException != null)
				{
					status = exc.InnerException.Message;
				}
				result.Status = status;
				ErrorMessageChanged?.Invoke(this, new ErrorMessageEventArgs() { ErrorMessage = status, Exception = exc });
			}

			return result;
		}

		/// <summary>
		/// The error dialog and minimised window style only matter when UseShellExecute is true.
		/// With redirected streams CreateNoWindow hides the console.
		/// </summary>
		static Process CreateProcess(string filename, string arguments, bool useShellExecute, string workingDirectory = null)
		{
			var process = new Process();
			process.StartInfo.FileName = filename;
			process.StartInfo.Arguments = arguments;
			process.StartInfo.CreateNoWindow = true;
			process.StartInfo.UseShellExecute = useShellExecute;
			process.StartInfo.WindowStyle = ProcessWindowStyle.Minimized;
			process.StartInfo.ErrorDialog = true;
			if (!string.IsNullOrEmpty(workingDirectory))
				process.StartInfo.WorkingDirectory = workingDirectory;
			return process;
		}

		/// <summary>
		/// Determines process exit result
		/// </summary>
		/// <param name="exitCode"></param>
		/// <param name="deleteSourceFile"></param>
		/// <param name="sourceFile"></param>
		/// <returns></returns>
		static string ProcessExitCode(int exitCode, bool deleteSourceFile, string sourceFile)
		{
			if (exitCode == 0)
			{
				if (deleteSourceFile)
				{
					// Delete the source file
					File.Delete(sourceFile);
					return "ConvertedOriginalDeleted";
				}
				return "Converted";
			}
			return $"FailedError {exitCode}";
		}

		/// <summary>
		/// Attempts to extract the timespan (current time)
		/// </summary>
		/// <param name="data"></param>
		/// <param name="currentTime"></param>
		static bool TryGetFrameStatus(string data, out TimeSpan currentTime)
		{
			currentTime = TimeSpan.Zero;
			try
			{
				//frame= 1127 fps=432 q=26.6 Lsize=  437293kB time=.... speed=17.3x
				//frame= 1253 fps=432 q=26.6 size=  446423kB time=00:00:41.78 bitrate=87557.2kbits/s speed=14.4x    
				// if it is still converting we want to keep track
				var matches = data.Split([' ', ',', '='], StringSplitOptions.RemoveEmptyEntries);
				// After splitting on spaces, commas and '=', token 9 is the time value in the
				// second sample line: frame,1253,fps,432,q,26.6,size,446423kB,time,00:00:41.78. A
				// line with different fields, such as "time=N/A" or an extra field, fails the
				// parse and returns false.
				if (matches.Length > 9 && TimeSpan.TryParse(matches[9], out TimeSpan span))
				{
					currentTime = span;
					return true;
				}
			}
			catch (Exception exc)
			{
				Trace.TraceError(exc.ToString());
			}
			return false;
		}
		#endregion

		#region New

		/// <summary>
		/// Starts the converion process
		/// </summary>
		/// <param name="ffmpegPath"></param>
		/// <param name="arguments"></param>
		/// <param name="sourceFile"></param>
		/// <param name="deleteSourceFile"></param>
		/// <param name="settings"></param>
		/// <returns></returns>
		public async Task<VideoFileInfo> ConvertVideoFile2(string ffmpegPath, string arguments, string sourceFile, bool deleteSourceFile, ExternalSettings settings, CancellationToken token = default)
		{
			var info = new VideoFileInfo()
			{
				StartTime = DateTime.Now,
				Command = arguments,
			};

			//begin the conversion task
			var processArguments = PrepareInstance(ffmpegPath, arguments, Path.GetDirectoryName(sourceFile), settings.UseShellExecute);
			// Cancellation here surfaces as whatever WaitForExitAsync throws for a cancelled
			// token. In that case the source is not deleted.
			var failed = await StartAndWaitForExitAsync(processArguments, info, token).ConfigureAwait(false);

			// Delete the source file
			if (!failed && deleteSourceFile)
			{
				File.Delete(sourceFile);
			}
			return info;
		}

		/// <param name="processArguments"></param>
		/// <param name="info"></param>
		/// <param name="token"></param>
		/// <returns>True if the process failed</returns>
		private async Task<bool> StartAndWaitForExitAsync(ProcessArguments processArguments, VideoFileInfo info, CancellationToken token)
		{
			var errorDataList = new List<string>();
			var outputDataList = new List<string>();
			// The process is started before the handlers are attached, so output written before
			// attachment may not reach these handlers.
			var processInstance = processArguments.Start();

			try
			{
				// Capture the output and errors				
				processInstance.OutputDataReceived += (s, data) =>
				{
					Trace.TraceInformation(data);
					outputDataList.Add(data);
				};
				processInstance.ErrorDataReceived += (s, data) =>
				{
					if (!string.IsNullOrEmpty(data))
					{
						if (data.StartsWith("frame=", StringComparison.Ordinal))
						{ // Update the frame in the UI
							info.Frame = data;

							//Fire FrameProgressChanged event
							FrameProgressChanged?.Invoke(this, new FrameProgressEventArgs()
							{
								Frame = data
							});

							//Force a status update
							ProgressChanged?.Invoke(this, new ProgressEventArgs() { Info = info });
						}
						else
						{
							// Same header handling as ConvertVideoFileTask: lines before the
							// prompt become the header, and the list then keeps only later lines
							// for the final message.
							if (data.StartsWith("Press [q] to stop"))
							{
								var header = string.Join("\n", errorDataList);
								info.Header = header;
								HeaderChanged?.Invoke(this, new HeaderEventArgs() { Header = header });
								ProgressChanged?.Invoke(this, new ProgressEventArgs() { Info = info });
								errorDataList.Clear();
							}
							else
							{
								errorDataList.Add(data);
							}
						}
					}
				};

				var result = await processInstance.WaitForExitAsync(token).ConfigureAwait(false);
				if (result.ExitCode != 0)
				{
					Trace.TraceError($"ExitCode: {result.ExitCode}");
				}

				var msg = string.Join("\n", errorDataList);
				ErrorMessageChanged?.Invoke(this, new ErrorMessageEventArgs() { ErrorMessage = msg });

				return result.ExitCode != 0;
			}
			finally
			{ //clean up
				// Disposed whether the wait completes, fails or is cancelled.
				processInstance?.Dispose();
			}
		}

		/// <param name="processFilePath"></param>
		/// <param name="arguments"></param>
		/// <param name="workingDirectory"></param>
		/// <returns></returns>
		/// <exception cref="FileNotFoundException"></exception>
		/// <exception cref="DirectoryNotFoundException"></exception>
		private static ProcessArguments PrepareInstance(string processFilePath, string arguments, string workingDirectory, bool useShellExecute = false)
		{
			if (!File.Exists(processFilePath))
			{
				throw new FileNotFoundException("Program not found", processFilePath);
			}
			if (!Directory.Exists(workingDirectory))
			{
				throw new DirectoryNotFoundException("Working directory not found");
			}

			ProcessStartInfo startInfo = new ProcessStartInfo(processFilePath, arguments)
			{
				StandardOutputEncoding = System.Text.Encoding.Default,
				StandardErrorEncoding = System.Text.Encoding.Default,
				WorkingDirectory = workingDirectory,
				UseShellExecute = useShellExecute,
				CreateNoWindow = true,
				WindowStyle = ProcessWindowStyle.Minimized,
			};
			return new ProcessArguments(startInfo);
		}

		#endregion

		#region Public Static

		/// <summary>
		/// Fills the slots of settings.CmdFormat through string.Format. {0} input name, {1}
		/// destination, {2} preset, {3} crf, {4} pixel format, {5} generated filter/audio/output
		/// arguments, {6} me method, {7} bf, {8} codec parameters. Literal braces in CmdFormat must
		/// be doubled.
		/// </summary>
		public static string BuildConvertArguments(string sourceFile, string destFile, ExternalSettings settings, ref MediaProperties mediaProperties)
		{
			var pNames = $"-metadata converter=\"{ProductName}\"";
			var args = string.Empty;
			var inputArgs = new List<string>();
			var outputArgs = new List<string>();
			var vfList = new List<string>();

			// The lower-cased format is used only for matching. Matches need the surrounding
			// spaces, so an option at the very start or end of the format is not found.
			var seg = settings.CmdFormat.ToLower();
			var videoCodecParams = GetVideoCodecParams(seg, settings);

			//ignore this if we are stream copying
			if (!seg.Contains(" -c:v copy "))
			{
				#region deinterlacing				
				if (settings.AutoDeinterlace || settings.DeinterlaceMethod != DeinterlaceMethod.None)
				{
					switch (settings.DeinterlaceMethod)
					{
						// AutoDeinterlace with no method chosen falls through to the yadif
						// default.
						case DeinterlaceMethod.None:
						case DeinterlaceMethod.Yadif:
							vfList.Add("yadif=0:-1:1");
							break;

						case DeinterlaceMethod.Bwdif:
							vfList.Add("bwdif=0:-1:1");
							break;

						case DeinterlaceMethod.W3fdif:
							vfList.Add("w3fdif");
							break;

						case DeinterlaceMethod.Kerndeint:
							vfList.Add("kerndeint");
							break;

						case DeinterlaceMethod.Mcdeint:
							//this uses Yadif first as a pre-filter, the eedi2 or nnedi deinterlacers should work better, but they are too slow
							vfList.Add("yadif=1:-1:0,mcdeint");
							break;

						//Not yet ready, maybe someday?
						case DeinterlaceMethod.Nnedi:
							// Nnedi adds no filter, so choosing it leaves the video interlaced.
							break;
					}
				}
				#endregion

				if (settings.CropEnable)
				{
					if (!settings.CropRect.IsEmpty)
					{
						// The crop filter takes width:height:x:y, so the rectangle's size comes
						// before its position.
						vfList.Add($"crop={settings.CropRect.Width}:{settings.CropRect.Height}:{settings.CropRect.X}:{settings.CropRect.Y}");
					}
				}

				if (settings.Scale && settings.Width > 0 && settings.Height > 0)
				{
					vfList.Add($"scale={settings.Width}:{settings.Height}");
				}

				#region colospace
				// ColorSpaceType is checked only against the upper bound, so a negative value
				// reaches the indexer and throws.
				if (settings.EnableColorSpaceConversion && settings.ColorSpaceType < ColorSpaceInfo.ColorSpaceInfoItems.Length)
				{
					if (mediaProperties == null)
					{
						mediaProperties = MediaPropertiesHelper.Analyse(sourceFile);
					}
					var colorSpace = ColorSpaceInfo.ColorSpaceInfoItems[settings.ColorSpaceType];
					// When the probe reports no colour space, primaries or transfer, the input is
					// tagged as BT.709 so the conversion has a defined starting point.
					if (mediaProperties?.PrimaryVideoStream != null && string.IsNullOrEmpty(mediaProperties.PrimaryVideoStream.ColorSpace)
						&& string.IsNullOrEmpty(mediaProperties.PrimaryVideoStream.ColorPrimaries) && string.IsNullOrEmpty(mediaProperties.PrimaryVideoStream.ColorTransfer))
					{
						// Input options are inserted before "-i" later, because they only apply to
						// the input when they come before it.
						inputArgs.Add($"-colorspace bt709");
						inputArgs.Add($"-color_primaries bt709");
						inputArgs.Add($"-color_trc bt709");
					}
					ColorSpaceInfo.GetColorSpaceConversion(colorSpace, vfList, outputArgs, sourceFile, settings.PixFmt, ref mediaProperties);
				}
				#endregion

				#region frame rate
				if (settings.FrameRateEnabled)
				{
					vfList.Add($"minterpolate=fps={settings.FramesPerSecond}");
				}
				#endregion

				#region alpha premult
				if (settings.PremultiplyAlpha && IsPixelFormatAlpha(settings.PixFmt))
				{
					vfList.Add($"premultiply=inplace=1,format=rgba"); // Premultiply alpha channel with format=rgba
				}
				#endregion

				#region hwaccel
				//if image2audio has hwaccel add upload 
				if (seg.Contains("-hwaccel"))
				{
					// hwupload goes last so every software filter runs before the frames are moved
					// to the device.
					vfList.Add("hwupload"); // Ensure hardware upload for hwframes input					
				}
				#endregion

				#region striper
				// Slicing, restriping and alpha split each build a filter_complex and discard
				// vfList. This means crop, scale, colour and deinterlace filters collected above
				// are dropped whenever one of those paths succeeds.
				if (settings.AutoSlice)
				{
					bool isAlpha = settings.PremultiplyAlpha && IsPixelFormatAlpha(settings.PixFmt);
					if (mediaProperties == null)
					{
						mediaProperties = MediaPropertiesHelper.Analyse(sourceFile);
					}
					var videoStrem = mediaProperties?.PrimaryVideoStream;

					if (videoStrem != null && videoStrem.Width.HasValue && videoStrem.Height.HasValue)
					{
						int restripeWidth = settings.RestripeSize.Width;
						int restripeHeight = settings.RestripeSize.Height;
						// Restripe applies only when the stripe size, row padding and filter can
						// all be resolved. If any step fails and the source is not sliced, the
						// plain filter chain is used.
						if (settings.Restripe && Striper.GetRestripeWidthHeight(mediaProperties, ref restripeWidth, ref restripeHeight)
							&& Striper.TryGetRowPadding(settings.PixFmt, restripeHeight, out int rowPadding)
							&& Striper.TryGetRestripeFilter(restripeWidth, restripeHeight, videoStrem.Width.Value, videoStrem.Height.Value,
								out string filter, rowPadding))
						{
							vfList.Clear(); // Clear the vfList to avoid conflicts, because there are filter_coplex
							// The premultiplied stream is labelled [pm] and the stripe filter is
							// re-pointed from [0:v] to it, so stacking works on premultiplied
							// pixels.
							string premultVfStr = isAlpha ? "[0:v]premultiply=inplace=1,format=rgba[pm];" : string.Empty;
							//replace "[0:v]" with "[pm]" in filter if isAlpha is true
							if (isAlpha)
							{
								filter = filter.Replace("[0:v]", "[pm]");
							}

							//add hwupload if hwaccel is enabled
							if (seg.Contains("-hwaccel"))
							{
								filter += ",hwupload";
							}
							Trace.WriteLine(" -filter_complex \"" + premultVfStr + filter + "\"");
							args += " -filter_complex \"" + premultVfStr + filter + "\"";

							args += " -movflags use_metadata_tags";
							args += " -map_metadata 0";
							// The stripe size is written as "vstack" metadata. The slice branch
							// below checks for this tag to tell that a source is already striped.
							args += $" -metadata vstack={restripeWidth}:{restripeHeight}";
						}
						else if (!settings.Restripe && videoStrem.Width.Value > Max8KWidth &&
							!(mediaProperties.Format?.Tags?.ContainsKey("vstack") ?? false) // Striped
							&& Striper.TryGetRowPadding(settings.PixFmt, videoStrem.Height.Value, out int sliceRowPadding)
							&& Striper.TryGetSliceFilter(videoStrem.Width.Value, videoStrem.Height.Value,
								out string sliceFilter, out _, "0", sliceRowPadding))
						{
							vfList.Clear(); // Clear the vfList to avoid conflicts, because there are filter_coplex
							string premultVfStr = isAlpha ? "[0:v]premultiply=inplace=1,format=rgba[pm];" : string.Empty;
							//replace "[0]" with "[pm]" in filter if isAlpha is true
							if (isAlpha)
							{
								// The slice filter names its input [0] rather than [0:v], so a
								// different token is replaced than in the restripe branch.
								sliceFilter = sliceFilter.Replace("[0]", "[pm]");
							}

							//add hwupload if hwaccel is enabled
							if (seg.Contains("-hwaccel"))
							{
								sliceFilter += ",hwupload";
							}
							Trace.WriteLine(" -filter_complex \"" + premultVfStr + sliceFilter + "\"");
							args += " -filter_complex \"" + premultVfStr + sliceFilter + "\"";

							args += " -movflags use_metadata_tags";
							args += " -map_metadata 0";
							args += $" -metadata vstack={videoStrem.Width}:{videoStrem.Height}";
						}
					}
					else
					{
						Trace.TraceError("Primary video stream not found!");
						// With no usable stream the plain filter chain is used below.
					}
				}
				else if (settings.AlphaSplit)
				{
					if (mediaProperties == null)
					{
						mediaProperties = MediaPropertiesHelper.Analyse(sourceFile);
					}
					var videoStream = mediaProperties?.PrimaryVideoStream;

					// Alpha split requires the source pixel format, not the output one, to carry
					// alpha.
					if (videoStream != null && videoStream.Width.HasValue && videoStream.Height.HasValue
						&& IsPixelFormatAlpha(videoStream.PixFmt)
						&& AlphaSpliter.TryGetAlphaSplitFilter(videoStream.Width.Value, videoStream.Height.Value, out AlphaSplitResult alphaSplitResult,
						padding: 32, "0"))
					{
						Trace.WriteLine("Alpha Split Pixel Format: " + videoStream.PixFmt);
						vfList.Clear(); // Clear the vfList to avoid conflicts, because there are filter_coplex							

						Trace.WriteLine(" -filter_complex \"" + alphaSplitResult.Filter + "\"");
						args += " -filter_complex \"" + alphaSplitResult.Filter + "\"";

						args += " -movflags use_metadata_tags";
						args += " -map_metadata 0";
						// Records the original size, stacking and offset as alpha_split metadata
						// so the layout can be reversed from the output file.
						args += $" -metadata alpha_split={videoStream.Width}:{videoStream.Height}:{alphaSplitResult.AlphaSplitStacking}:{alphaSplitResult.Offset}";
					}
					else
					{
						Trace.TraceError("Primary video stream not found or does not have alpha channel! Pixel Format: " + videoStream?.PixFmt);
					}
				}
				// Every path that wrote a filter_complex has emptied vfList, so what is left is the
				// plain filter chain.
				if (vfList.Count != 0)
				{
					//use vf instead of -filter_complex
					args += " -vf " + string.Join(",", vfList);
				}
				#endregion

				#region convert
				outputArgs.Add($"{pNames} -movflags use_metadata_tags");

				// With StripAudio the NoAudio option replaces the audio option, and audio
				// normalization is skipped below.
				args += " " + (settings.StripAudio ? settings.NoAudio : settings.AudioOption);

				//normalization
				if (!settings.StripAudio && settings.AudioNormalization && !string.IsNullOrEmpty(settings.AudioFilter))
				{
					args += " -af " + settings.AudioFilter;
				}

				if (settings.FastStart)
				{
					outputArgs.Add("-movflags +faststart");
				}
				if (outputArgs.Count > 0)
				{
					args += " " + string.Join(" ", outputArgs);
				}
				#endregion
			}

			//we made the cmd better to use with ${0} as the formater since ffmpeg uses % for some flags
			var convertString = settings.CmdFormat;
			var inputFileName = Path.GetFileName(sourceFile);
			// Only the input file name is used, not the full path. This relies on the working
			// directory being the source folder.
			convertString = string.Format(convertString, inputFileName, destFile, settings.Preset,
				settings.Crf, settings.PixFmt, args, settings.MeMethod, settings.Bf, videoCodecParams);

			if (inputArgs.Count > 0)
			{
				var inputArgsStr = string.Join(" ", inputArgs);
				// Only the first "-i " after formatting takes the input arguments, and every
				// occurrence of "-i " is replaced. A command with several inputs gets them before
				// each one.
				convertString = convertString.Replace("-i ", $"{inputArgsStr} -i ");
			}

			return "-hide_banner " + convertString;
		}

		private static string GetVideoCodecParams(string cmdFormat, ExternalSettings settings)
		{
			string videoCodecParams = string.Empty;
			//for HAP format the -format "mov" must be used
			if (cmdFormat.Contains(" hap "))
			{
				videoCodecParams = $" -compressor {settings.HapCompressor} -chunks {settings.HapChuncks}";
			}
			else if (cmdFormat.Contains(" libx265 "))
			{
				videoCodecParams = AddLibx265Profile(settings.PixFmt.ToLower());
			}
			else if (cmdFormat.Contains(" libx264 "))
			{
				videoCodecParams = AddLibx264Profile(settings.PixFmt.ToLower());
			}

			return videoCodecParams;
		}

		private static string AddLibx265Profile(string pixelFormat)
		{
			// 10- and 12-bit formats are recognised only by a little- or big-endian suffix, such
			// as "yuv422p10le". Any other 8-bit format than 444 gets no profile.
			if (pixelFormat.EndsWith("10le") || pixelFormat.EndsWith("10be"))
			{
				if (pixelFormat.Contains("444"))
				{
					return " -x265-params profile=main444-10";
				}
				if (pixelFormat.Contains("422"))
				{
					return " -x265-params profile=main422-10";
				}
				if (pixelFormat.Contains("420"))
				{
					return " -x265-params profile=main10";
				}
			}
			else if (pixelFormat.EndsWith("12le") || pixelFormat.EndsWith("12be"))
			{
				if (pixelFormat.Contains("444"))
				{
					return " -x265-params profile=main444-12";
				}
				if (pixelFormat.Contains("422"))
				{
					return " -x265-params profile=main422-12";
				}
				if (pixelFormat.Contains("420"))
				{
					return " -x265-params profile=main12";
				}
			}
			else if (pixelFormat.Contains("444"))
			{
				return " -x265-params profile=main444-8";
			}

			return string.Empty;
		}

		private static string AddLibx264Profile(string pixelFormat)
		{
			// 444 and 422 are checked before bit depth, so "yuv422p10le" gets high422 rather than
			// high10.
			if (pixelFormat.Contains("444"))
			{
				return " -profile:v high444";
			}
			if (pixelFormat.Contains("422"))
			{
				return " -profile:v high422";
			}
			if (pixelFormat.EndsWith("10le") || pixelFormat.EndsWith("10be"))
			{
				return " -profile:v high10";
			}
			return string.Empty;
		}

		/// <summary>
		/// Gets the media conatiner name based on the output codec in a command format string
		/// </summary>
		/// <param name="cmdFmt"></param>
		/// <returns></returns>
		public static string GetExtension(string cmdFmt)
		{
			cmdFmt = cmdFmt.ToLower();
			string ext;
			if (cmdFmt.Contains(" -f mp4 "))
			{
				ext = "mp4";
			}
			else if (cmdFmt.Contains(" -f mp3 "))
			{
				ext = "mp3";
			}
			else if (cmdFmt.Contains(" -f mov "))
			{
				ext = "mov";
			}
			else if (cmdFmt.Contains(" -f asf "))
			{
				ext = "asf";
			}
			else if (cmdFmt.Contains(" -f avi "))
			{
				ext = "avi";
			}
			else if (cmdFmt.Contains(" -f avif "))
			{
				ext = "avif";
			}
			else if (cmdFmt.Contains(" -f dvd "))
			{
				ext = "dvd";
			}
			else if (cmdFmt.Contains(" -f matroska ") || cmdFmt.Contains(" -f mkv "))
			{
				ext = "mkv";
			}
			else if (cmdFmt.Contains(" -f m4v "))
			{
				ext = "m4v";
			}
			else if (cmdFmt.Contains(" -f flv "))
			{
				ext = "flv";
			}
			else if (cmdFmt.Contains(" -f gif "))
			{
				ext = "gif";
			}
			else if (cmdFmt.Contains(" -f mpeg ") || cmdFmt.Contains(" -f mpegvideo "))
			{
				ext = "mpg";
			}
			else if (cmdFmt.Contains(" -f mpegts "))
			{
				ext = "ts";
			}
			else if (cmdFmt.Contains(" -f ogg "))
			{
				ext = "ogg";
			}
			else if (cmdFmt.Contains(" -f rm "))
			{
				ext = "rm";
			}
			else if (cmdFmt.Contains(" -f swf "))
			{
				ext = "swf";
			}
			else if (cmdFmt.Contains(" -f vcd "))
			{
				ext = "vcd";
			}
			else if (cmdFmt.Contains(" -f swf "))
			{
				ext = "swf";
			}
			else if (cmdFmt.Contains(" -f vob "))
			{
				ext = "vob";
			}
			else if (cmdFmt.Contains(" -f wav "))
			{
				ext = "wav";
			}
			else if (cmdFmt.Contains(" -f webm "))
			{
				ext = "webm";
			}
			else if (cmdFmt.Contains(" -f m4v "))
			{
				ext = "m4v";
			}
			else if (cmdFmt.Contains(" -f dnxhd ")) //"-c:v dnxhd -f dnxhd"
			{
				ext = "mxf";
			}
			else if (cmdFmt.Contains(" -f jxl ") || cmdFmt.Contains(" -c:v libjxl ") || cmdFmt.Contains(" -c:v libjxl_anim "))
			{
				ext = "jxl";
			}
			else if (cmdFmt.Contains(" -f rawvideo "))
			{
				if (cmdFmt.Contains(" -c:v libjxl_anim "))
				{
					ext = "jxl";
				}
				else
				{
					ext = "avi";
				}
			}
			else if (cmdFmt.Contains(" -f decklink "))
			{
				// Decklink writes to a device, not a file, so there is no extension.
				ext = "";
			}
			else
			{
				// Unrecognised formats give "xxx" rather than an empty string, which keeps them
				// apart from the decklink case.
				ext = "xxx";
			}
			return ext;
		}

		/// <summary>
		/// Finds ffmpeg.exe in the executable directory or in PATH
		/// </summary>
		/// <returns></returns>
		public static string GetFFmpegPath()
		{
			// First, check the executable directory
			string path = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, $"ffmpeg.exe");
			if (File.Exists(path))
				return path;

			// Then, search in PATH
			var envPath = Environment.GetEnvironmentVariable("PATH");
			// Throws if PATH is unset, because Split is called on null. Empty PATH entries resolve
			// against the current directory.
			foreach (var dir in envPath.Split(Path.PathSeparator))
			{
				string candidate = Path.Combine(dir, "ffmpeg.exe");
				if (File.Exists(candidate))
					return candidate;
			}

			// Not found
			return null;
		}

		/// <summary>
		/// Finds ffprobe.exe in the executable directory or in PATH
		/// </summary>
		/// <returns></returns>
		public static string GetFFprobePath()
		{
			// First, check the executable directory
			string path = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, $"ffprobe.exe");
			if (File.Exists(path))
				return path;

			// Then, search in PATH
			var envPath = Environment.GetEnvironmentVariable("PATH");
			foreach (var dir in envPath.Split(Path.PathSeparator))
			{
				string candidate = Path.Combine(dir, "ffprobe.exe");
				if (File.Exists(candidate))
					return candidate;
			}

			// Not found
			return null;
		}

		/// <summary>
		/// Some pixel format like rgba does not start with the alpha channel so this should work better
		/// </summary>
		/// <param name="pixelFormat"></param>
		/// <returns></returns>
		private static bool IsPixelFormatAlpha(string pixelFormat)
		{
			// Only prefixes are checked, so a format with alpha elsewhere in its name reports
			// false. A null format throws.
			return pixelFormat.StartsWith("yuva", StringComparison.OrdinalIgnoreCase)
				|| pixelFormat.StartsWith("rgba", StringComparison.OrdinalIgnoreCase)
				|| pixelFormat.StartsWith("argb", StringComparison.OrdinalIgnoreCase)
				|| pixelFormat.StartsWith("bgra", StringComparison.OrdinalIgnoreCase)
				|| pixelFormat.StartsWith("abgr", StringComparison.OrdinalIgnoreCase);
		}		

		public static string GetPixelFormat(string cmdFmt)
		{
			string pixelFormat = string.Empty;
			cmdFmt = cmdFmt.ToLower();
			if (cmdFmt.Contains(" -pix_fmt "))
			{
				// Takes the token right after the first " -pix_fmt ". If a placeholder such as
				// "{4}" sits there, the placeholder itself is returned.
				string[] parts = cmdFmt.Split(new string[] { " -pix_fmt " }, StringSplitOptions.None);
				if (parts.Length > 1)
				{
					string pf = parts[1].Split(' ')[0];
					if (!string.IsNullOrEmpty(pf))
					{
						pixelFormat = pf;
					}
				}
			}
			return pixelFormat;
		}

        #endregion

        #region VMAF

        /// <summary>
        /// Runs the FFmpeg libvmaf filter to calculate Netflix VMAF scores.
        /// Takes a render (distorted) and original (reference) video file.
        /// Returns the VMAF JSON log content from the FFmpeg filter output.
        /// </summary>
        /// <param name="ffmpegPath">Path to the FFmpeg executable</param>
        /// <param name="referenceFile">Path to the original/reference video file</param>
        /// <param name="distortedFile">Path to the rendered/distorted video file</param>
        /// <param name="subsample">Subsample rate (1=every frame, 5=every 5th frame for speed). Higher = faster but less accurate</param>
        /// <param name="progress">Optional progress reporter for status updates</param>
        /// <param name="token">Cancellation token</param>
        /// <returns>The VMAF JSON log content, or the FFmpeg error output if no log was written</returns>
        public static async Task<string> CalculateVmafAsync(string ffmpegPath, string referenceFile, string distortedFile,
            int subsample = 1, IProgress<string> progress = null, CancellationToken token = default)
        {
            if (string.IsNullOrEmpty(ffmpegPath))
                throw new ArgumentNullException(nameof(ffmpegPath));
            if (!File.Exists(ffmpegPath))
                throw new FileNotFoundException("FFmpeg executable not found", ffmpegPath);
            if (!File.Exists(referenceFile))
                throw new FileNotFoundException("Reference file not found", referenceFile);
            if (!File.Exists(distortedFile))
                throw new FileNotFoundException("Distorted file not found", distortedFile);
            // Values below 1 are clamped to 1, which scores every frame.
            if (subsample < 1) subsample = 1;

            // Log file path next to the distorted file
            var logFile = Path.Combine(Path.GetDirectoryName(distortedFile), "vmaf_results.json");

            // Helper to escape paths for FFmpeg filter string
            string EscapePath(string path) => path.Replace("\\", "/").Replace(":", "\\\\:");

            // libvmaf=log_path=vmaf.json:log_fmt=json:n_subsample=1:n_threads=N
            var logFileEscaped = EscapePath(logFile);
            // One thread per logical processor.
            var vmafFilter = $"libvmaf=log_path={logFileEscaped}:log_fmt=json:n_subsample={subsample}:n_threads={Environment.ProcessorCount}";

            // -i first = distorted (dist_ref convention: main input is distorted, second is reference).
            var arguments = $"-hide_banner -i \"{distortedFile}\" -i \"{referenceFile}\" -lavfi \"{vmafFilter}\" -f null -";

            progress?.Report("Starting VMAF calculation...");
            string result = string.Empty;
            var outputLines = new List<string>();
            var errorLines = new List<string>();
            var sw = Stopwatch.StartNew();

            using var proc = new Process();
            proc.StartInfo.FileName = ffmpegPath;
            proc.StartInfo.Arguments = arguments;
            proc.StartInfo.CreateNoWindow = true;
            proc.StartInfo.UseShellExecute = false;
            proc.StartInfo.WindowStyle = ProcessWindowStyle.Minimized;
            proc.StartInfo.RedirectStandardOutput = true;
            proc.StartInfo.RedirectStandardError = true;

            proc.OutputDataReceived += (s, e) =>
            {
                if (!string.IsNullOrEmpty(e.Data))
                {
                    Trace.TraceInformation("VMAF stdout: " + e.Data);
                    outputLines.Add(e.Data);
                }
            };
            proc.ErrorDataReceived += (s, e) =>
            {
                if (!string.IsNullOrEmpty(e.Data))
                {
                    // Surface progress
                    if (e.Data.StartsWith("frame=", StringComparison.Ordinal))
                    {
                        progress?.Report("VMAF: " + e.Data);
                    }
                    // Capture the VMAF result line (contains the actual score)
                    else if (e.Data.Contains("VMAF score", StringComparison.OrdinalIgnoreCase))
                    {
                        Trace.TraceInformation("VMAF result line: " + e.Data);
                        // Extract just the score portion: "[Parsed_libvmaf_0 @ ...] VMAF score: 93.4"
                        int scoreIdx = e.Data.IndexOf("VMAF score", StringComparison.OrdinalIgnoreCase);
                        // Keeps the text from "VMAF score" onward. If several lines match, the
                        // last one wins.
                        result = e.Data.Substring(scoreIdx).Trim();
                    }
                    else
                    {
                        errorLines.Add(e.Data);
                    }
                }
            };

            Trace.TraceInformation($"VMAF: Starting FFmpeg process...");
            progress?.Report("VMAF: Launching FFmpeg...");
            try
            {
                proc.Start();
            }
            catch (Exception ex)
            {
                Trace.TraceError($"VMAF: Failed to start FFmpeg process: {ex}");
                throw new InvalidOperationException("Failed to start FFmpeg: " + ex.Message, ex);
            }
            progress?.Report("VMAF: FFmpeg process started, analyzing frames...");
            proc.BeginOutputReadLine();
            proc.BeginErrorReadLine();

            await Task.Run(() =>
            {
                while (!proc.HasExited)
                {
                    if (token.IsCancellationRequested)
                    {
                        Trace.TraceWarning("VMAF: Cancellation requested, killing FFmpeg process");
                        proc.Kill();
                        return;
                    }
                    proc.WaitForExit(1000);
                }
            }, token).ConfigureAwait(false);
            proc.WaitForExit();
            sw.Stop();
            // After a cancellation kill, this throws instead of treating the killed process's exit
            // code as a failure.
            token.ThrowIfCancellationRequested();

            string completedInfo = string.Empty;
            Trace.TraceInformation($"VMAF: FFmpeg process exited with code {proc.ExitCode} after {sw.Elapsed}");
            if (errorLines.Count == 0 && outputLines.Count == 0)
                Trace.TraceWarning("VMAF: No output received from FFmpeg at all");

            if (proc.ExitCode != 0)
            {
                completedInfo = string.Join(Environment.NewLine, errorLines);
                Trace.TraceError($"VMAF: Calculation failed with exit code {proc.ExitCode}");
                Trace.TraceError($"VMAF: Full stderr output:\n{completedInfo}");
                progress?.Report($"VMAF: Failed (exit code {proc.ExitCode})");
                throw new InvalidOperationException($"VMAF calculation failed (exit code {proc.ExitCode}):{Environment.NewLine}{completedInfo}");
            }

            progress?.Report($"VMAF: Completed in {sw.Elapsed}");
            if (!string.IsNullOrEmpty(result))
                progress?.Report(result);

            // Return the log file content if it was generated, otherwise return the stderr output
            if (File.Exists(logFile))
            {
                completedInfo = File.ReadAllText(logFile);
            }
            else
            {
                Trace.TraceWarning($"VMAF: Log file not found at {logFile}, returning stderr output");
                completedInfo = string.Join(Environment.NewLine, errorLines);
            }
            return completedInfo;
        }

        #endregion

    }
}
