/*
 * Holds the user's chosen display language and visual theme as two enum values.
 */
using ezmemo.Enums;
using Fenravik.Core.Wpf.Enums;

namespace ezmemo.Models;

public class SettingModel {
    /// <summary>
    /// 언어 종류
    /// </summary>
    public LanguageEnum Language { get; set; }
    /// <summary>
    /// 테마
    /// </summary>
    public CoreThemeEnum Theme { get; set; }
}
