/*
 * Looks for a named system mutex, such as the one the installer holds while it runs.
 */
using System.Diagnostics;

namespace ezmemo.Helper;

/// <summary>
/// Named mutex checks.
/// </summary>
public static class MutexHelper
{
    /// <summary>
    /// True when a mutex of that name exists, also when it exists but may not be opened here.
    /// </summary>
    public static bool MutexExists(string name)
    {
        try
        {
            if (!Mutex.TryOpenExisting(name, out var mutex))
                return false;
            mutex.Dispose();
            return true;
        }
        catch (UnauthorizedAccessException)
        {
            return true;
        }
    }

    /// <summary>
    /// True as soon as the named mutex exists, false when timeoutMs runs out first.
    /// </summary>
    public static async Task<bool> WaitForMutexToExist(string name, int timeoutMs)
    {
        var stopwatch = Stopwatch.StartNew();
        while (!MutexExists(name))
        {
            if (stopwatch.ElapsedMilliseconds >= timeoutMs)
                return false;
            await Task.Delay(100);
        }
        return true;
    }
}
