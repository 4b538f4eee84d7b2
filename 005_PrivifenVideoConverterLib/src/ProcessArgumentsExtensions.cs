/*
 * Starts a process described by Instances ProcessArguments, waits for it to exit and returns its
 * result. The running instance is disposed afterwards in both the blocking and the awaited form.
 */
using Instances;

namespace Privifen.VideoConverterLib;

public static class ProcessArgumentsExtensions
{
    public static IProcessResult StartAndWaitForExit(this ProcessArguments processArguments)
    {
        using (var instance = processArguments.Start())
        {
            return instance.WaitForExit();
        }
    }

    public static async Task<IProcessResult> StartAndWaitForExitAsync(this ProcessArguments processArguments, CancellationToken cancellationToken = default)
    {
        var instance = processArguments.Start();
        try
        {
            return await instance.WaitForExitAsync(cancellationToken);
        }
        finally
        {
            // Runs also when the wait is cancelled or throws, so the instance is disposed on every
            // path.
            instance?.Dispose();
        }
    }
}
