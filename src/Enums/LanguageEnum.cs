/*
 * Names the display languages a user can choose in the settings.
 */
namespace ezmemo.Enums;

/// <summary>
/// 언어 종류
/// </summary>
public enum LanguageEnum
{
    English
}
