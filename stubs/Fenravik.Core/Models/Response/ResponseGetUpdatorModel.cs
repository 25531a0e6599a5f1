/*
 * Stand-in for the maker's core library (not available): the shape of a latest-release answer,
 * the version and its release notes keyed by culture name (such as en-US).
 */
namespace Fenravik.Core.Models.Response;

/// <summary>
/// The latest release of the program.
/// </summary>
public class ResponseGetUpdatorModel
{
    /// <summary>The newest version, such as 1.2.0.</summary>
    public string Latest_version { get; set; } = "";

    /// <summary>The release notes, keyed by culture name.</summary>
    public Dictionary<string, ReleaseInfoModel> Release_info { get; set; } = new();
}

/// <summary>
/// The release notes of one language.
/// </summary>
public class ReleaseInfoModel
{
    /// <summary>The text of the notes.</summary>
    public string Release_content { get; set; } = "";
}
