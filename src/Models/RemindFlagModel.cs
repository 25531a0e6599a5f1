using System;

namespace ezmemo.Models;


/// <summary>
/// HashSettings의 REMIND_FLAG 속성에 JSON 형태로 저장
/// </summary>
public sealed class RemindFlagModel {

    /// <summary>
    /// 수동으로 날짜 수정 시 갱신 시간
    /// </summary>
    public DateTime? NextDisplayDate_ManualUpdate { get; set; }
}
