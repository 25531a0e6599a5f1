/*
 * Stand-in for the maker's core library (not available): the visual themes a setting can name.
 */
namespace Fenravik.Core.Wpf.Enums;

/// <summary>
/// A visual theme.
/// </summary>
public enum CoreThemeEnum
{
    Light,
    Dark
}
