/*
 * Names the memo events that the memo window counts and the action log records.
 */
namespace ezmemo.Enums;

/// <summary>
/// 메모 이벤트 종류
/// </summary>
public enum EventCallNameEnum
{
    alarm_set,
    alarm_unset,
    password_set,
    password_unset,
    memo_deleted,
    memo_changed,
    color_changed,
    image_added,
    image_removed,
    opacity_changed
}
