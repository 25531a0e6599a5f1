/*
 * Stand-in for the maker's core library (not available): where the program keeps its downloaded
 * installer under the user's local application data.
 */
using System.IO;

namespace Fenravik.Core.Utils;

/// <summary>
/// Local files of the program.
/// </summary>
public static class LocalPaths
{
    /// <summary>Where the newest installer is kept.</summary>
    public static string RecentUpdateExePath => Path.Combine(
        Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "ezmemo", "update", "ezmemo-setup.exe");
}
