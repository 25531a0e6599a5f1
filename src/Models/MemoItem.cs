/*
 * Holds the observable state of one note and works out its next reminder time. The generated
 * properties raise change notifications. The alarm fields also re-raise AlarmAt and
 * AlarmAtDisplay, so bindings to those refresh when the schedule or the last trigger date changes.
 * AlarmAt is never stored: each read calls ComputeNextAlarmAt, which reads the clock, so its value
 * can change between reads without any notification.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using ezmemo.Enums;
using System.Globalization;

namespace ezmemo.Models
{
    /// <summary>
    /// 메모 아이템 모델
    /// </summary>
    public partial class MemoItem : ObservableObject
    {
        /// <summary>
        /// 실제 알람이 울릴 예정 시간. AlarmRepeatType에 따라 달라진다.
        /// - Once/Daily: 마지막 발생일이 오늘 이전이면 오늘, 그 외에는 익일 AlarmTime
        /// - Period: 시작일보다 이전이면 시작일, 기간 내이면 Once/Daily와 같고, 종료일 이후면 종료일 AlarmTime
        /// 알람 OFF 등으로 AlarmTime이 없으면 null 반환
        /// </summary>
        public DateTime? AlarmAt
        {
            // Computed fresh on every read, so two reads on either side of midnight can give
            // different days.
            get => ComputeNextAlarmAt();
        }

        /// <summary>
        /// Builds a date-and-time from the alarm's TimeOnly and a chosen day. The time of day is
        /// never compared with the current time, so a result for today may already be in the past.
        /// </summary>
        private DateTime? ComputeNextAlarmAt()
        {
            // This guard makes every later (TimeOnly)AlarmTime cast valid. With no time set, no
            // repeat type produces a reminder.
            if (AlarmTime is null)
                return null;

            // Uses the local date only, so all comparisons below are by whole day.
            var today = DateOnly.FromDateTime(DateTime.Now);

            switch (AlarmRepeatType)
            {
                // Example: with LastTriggeredDate yesterday and AlarmTime 10:30, the result is
                // today at 10:30, whatever the current hour.
                case AlarmTypeEnum.Once:
                    // 날짜 지정(단발): 마지막 발생일이 오늘 이전이면 오늘, 그 외에는 익일
                    if (LastTriggeredDate is { } lastOnce && today > lastOnce)
                        return today.ToDateTime((TimeOnly)AlarmTime);
                    // Reached when the alarm already fired today or has never fired
                    // (LastTriggeredDate is null), so an alarm that has never fired is first
                    // scheduled for tomorrow.
                    return today.AddDays(1).ToDateTime((TimeOnly)AlarmTime);

                // Follows the same rule as Once, and the two cases return identical results for
                // the same fields.
                case AlarmTypeEnum.Daily:
                    // 날짜 지정(반복): 마지막 발생일이 오늘 이전이면 오늘, 그 외에는 익일
                    if (LastTriggeredDate is { } lastDaily && today > lastDaily)
                        return today.ToDateTime((TimeOnly)AlarmTime);
                    return today.AddDays(1).ToDateTime((TimeOnly)AlarmTime);

                // The checks run in order: future start date, then inside the range, then the end
                // date. A null start date skips the first check.
                case AlarmTypeEnum.Period:
                    // 날짜 지정(기간)
                    // - 시작일 이전: 시작일의 알람 시간
                    // - 기간 내: 마지막 발생일이 오늘 이전이면 오늘, 그 외에는 익일
                    // - 종료일 이후: 종료일의 알람 시간
                    if (AlarmStartDate is { } startDate && today < startDate)
                        return startDate.ToDateTime((TimeOnly)AlarmTime);

                    // The end date is exclusive here: on the end date itself this test fails, and
                    // the end-date branch below gives the answer.
                    if (AlarmEndDate is { } endDate && today < endDate)
                    {
                        // Example: the range ends in five days, AlarmTime is 09:00 and the alarm
                        // fired yesterday, so the result is today at 09:00. If it fired today, the
                        // result is tomorrow at 09:00. On the day before the end date, tomorrow is
                        // the end date itself.
                        if (LastTriggeredDate is { } lastPeriod && today > lastPeriod)
                            return today.ToDateTime((TimeOnly)AlarmTime);
                        return today.AddDays(1).ToDateTime((TimeOnly)AlarmTime);
                    }

                    // Reached when today is on or after the end date, so it returns the end date's
                    // alarm time even once that moment has passed.
                    if (AlarmEndDate is { } endDateOnly)
                        return endDateOnly.ToDateTime((TimeOnly)AlarmTime);
                    // With no end date and no future start date, a Period alarm has no reminder.
                    return null;

                // Any repeat type not handled above yields no reminder, and AlarmAtDisplay then
                // shows "-".
                default:
                    return null;
            }
        }

        /// <summary>
        /// 알람 표시용 문자열 (예: 2026-02-01 (토) 10:30)
        /// </summary>
        public string AlarmAtDisplay
            => AlarmAt?.ToString("yyyy-MM-dd (ddd) HH:mm", CultureInfo.CurrentCulture) ?? "-";

        /// <summary>
        /// 메모 고유번호
        /// </summary>
        [ObservableProperty]
        private int id = 0;

        /// <summary>
        /// 메모 제목
        /// </summary>
        [ObservableProperty]
        private string title;

        /// <summary>
        /// 메모 그룹명
        /// </summary>
        [ObservableProperty]
        private string groupName;

        /// <summary>
        /// 메모 본문
        /// </summary>
        [ObservableProperty]
        private string content;

        /// <summary>
        /// 메모 내용 텍스트 (검색용)
        /// </summary>
        [ObservableProperty]
        private string contentTextOnly;

        /// <summary>
        /// 윈도우 너비
        /// </summary>
        [ObservableProperty]
        private double width;

        /// <summary>
        /// 윈도우 높이
        /// </summary>
        [ObservableProperty]
        private double height;

        /// <summary>
        /// 윈도우 X 좌표
        /// </summary>
        [ObservableProperty]
        private double left;

        /// <summary>
        /// 윈도우 Y 좌표
        /// </summary>
        [ObservableProperty]
        private double top;

        /// <summary>
        /// 윈도우 투명도
        /// </summary>
        [ObservableProperty]
        private double opacity;

        /// <summary>
        /// 메모창 열림 상태
        /// </summary>
        [ObservableProperty]
        private bool isOpen;

        /// <summary>
        /// 항상 위 표시
        /// </summary>
        [ObservableProperty]
        private bool isPinned;

        /// <summary>
        /// 잠금 상태 (편집 불가)
        /// </summary>
        [ObservableProperty]
        private bool isLocked;

        /// <summary>
        /// 메모 배경색
        /// </summary>
        [ObservableProperty]
        private string backgroundColor;

        /// <summary>
        /// 휴지통 상태
        /// </summary>
        [ObservableProperty]
        private bool isTrashed;

        /// <summary>
        /// 휴지통으로 이동한 일시
        /// </summary>
        [ObservableProperty]
        private DateTime? trashedAt;

        /// <summary>
        /// 비밀번호 해시
        /// </summary>
        [ObservableProperty]
        private string passwordHash;

        /// <summary>
        /// 알람 반복 유형 (단발/매일/기간 지정)
        /// </summary>
        [ObservableProperty]
        [NotifyPropertyChangedFor(nameof(AlarmAt))]
        [NotifyPropertyChangedFor(nameof(AlarmAtDisplay))]
        private AlarmTypeEnum alarmRepeatType;

        /// <summary>
        /// 알람 시간
        /// </summary>
        [ObservableProperty]
        [NotifyPropertyChangedFor(nameof(AlarmAt))]
        [NotifyPropertyChangedFor(nameof(AlarmAtDisplay))]
        private TimeOnly? alarmTime;

        /// <summary>
        /// 기간 시작일
        /// </summary>
        [ObservableProperty]
        [NotifyPropertyChangedFor(nameof(AlarmAt))]
        [NotifyPropertyChangedFor(nameof(AlarmAtDisplay))]
        private DateOnly? alarmStartDate;

        /// <summary>
        /// 기간 종료일
        /// </summary>
        [ObservableProperty]
        [NotifyPropertyChangedFor(nameof(AlarmAt))]
        [NotifyPropertyChangedFor(nameof(AlarmAtDisplay))]
        private DateOnly? alarmEndDate;

        /// <summary>
        /// 마지막 알람 발생 완료 여부 (발생 완료 시 true)
        /// </summary>
        [ObservableProperty]
        private bool isAlarmTriggered;

        /// <summary>
        /// 마지막 알람 발생일
        /// </summary>
        [ObservableProperty]
        [NotifyPropertyChangedFor(nameof(AlarmAt))]
        [NotifyPropertyChangedFor(nameof(AlarmAtDisplay))]
        private DateOnly? lastTriggeredDate;

        /// <summary>
        /// 생성일시
        /// </summary>
        [ObservableProperty]
        private DateTime? createdAt;

        /// <summary>
        /// 수정일시
        /// </summary>
        [ObservableProperty]
        private DateTime? updatedAt;
    }

}
