/*
 * Stand-in for the maker's core library (not available): where an action in the log came from.
 */
namespace Fenravik.Core.Enums;

/// <summary>
/// What started a logged action.
/// </summary>
public enum TriggerSourceEnum
{
    ui_button,
    memo_close_button,
    UserAction
}
