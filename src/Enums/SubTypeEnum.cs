/*
 * Names the detail of a logged memo event: the repeat type of an alarm, or a deletion.
 */
namespace ezmemo.Enums;

/// <summary>
/// 이벤트 세부 유형 (알람 유형 이름과 대소문자 무시로 대응)
/// </summary>
public enum SubTypeEnum
{
    once,
    daily,
    period,
    delete
}
