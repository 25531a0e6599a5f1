/*
 * Reads and saves the update reminder flags, kept as JSON under the setting REMIND_FLAG.
 */
using ezmemo.Models;
using Fenravik.Core.Models.Response;
using Newtonsoft.Json;
using StickerMemoApp.Data;

namespace ezmemo.Helper;

/// <summary>
/// The stored RemindFlagModel.
/// </summary>
public static class RemindFlagHelper
{
    private const string SettingKey = "REMIND_FLAG";

    /// <summary>
    /// The stored flags, or a fresh model when none are stored.
    /// </summary>
    public static RemindFlagModel GetRemindFlag()
    {
        var json = MemoDatabase.GetSetting(SettingKey);
        return string.IsNullOrEmpty(json)
            ? new RemindFlagModel()
            : JsonConvert.DeserializeObject<RemindFlagModel>(json) ?? new RemindFlagModel();
    }

    /// <summary>
    /// Stores the flags.
    /// </summary>
    public static void SaveRemindFlag(RemindFlagModel model)
    {
        MemoDatabase.SetSetting(SettingKey, JsonConvert.SerializeObject(model));
    }

    /// <summary>
    /// True when the release is newer than the running version and no reminder date set by the
    /// user (in UTC) is still ahead.
    /// </summary>
    public static bool IsUpdatePromptDue(Version currentVersion, ResponseGetUpdatorModel? release)
    {
        if (release == null || !Version.TryParse(release.Latest_version, out var latestVersion) || latestVersion <= currentVersion)
            return false;

        var nextDisplayDate = GetRemindFlag().NextDisplayDate_ManualUpdate;
        return nextDisplayDate == null || nextDisplayDate <= DateTime.UtcNow;
    }
}
