/*
 * Stand-in for the maker's update server (not available): the latest release is read from
 * latest.json, in the shape of ResponseGetUpdatorModel, in the folder of the downloaded installer.
 * With no such file there is no update.
 */
using System.IO;
using System.Text.Json;
using Fenravik.Core.Models.Response;
using Fenravik.Core.Utils;

namespace Fenravik.Core.Manager;

/// <summary>
/// Asks for the latest release.
/// </summary>
public static class UpdateManager
{
    /// <summary>The file the latest release is read from.</summary>
    public static string LatestReleasePath => Path.Combine(Path.GetDirectoryName(LocalPaths.RecentUpdateExePath)!, "latest.json");

    /// <summary>
    /// The latest release, or null when none is known.
    /// </summary>
    public static ResponseGetUpdatorModel? GetLatestRelease()
    {
        return File.Exists(LatestReleasePath)
            ? JsonSerializer.Deserialize<ResponseGetUpdatorModel>(File.ReadAllText(LatestReleasePath))
            : null;
    }
}
