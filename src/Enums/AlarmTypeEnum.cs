/*
 * Names how a memo alarm repeats: once, every day, or every day within a date range.
 */
namespace ezmemo.Enums;

/// <summary>
/// 알람 반복 유형
/// </summary>
public enum AlarmTypeEnum
{
    Once,
    Daily,
    Period
}
