/*
 * Memo alarms: when MemoItem.AlarmAt says the next ring is, how MemoAlarmService schedules a new
 * alarm, which memos are due, and turning an alarm off.
 */
using ezmemo.Enums;
using ezmemo.Models;
using ezmemo.Service;
using StickerMemoApp.Data;

namespace ezmemo.Tests;

/// <summary>
/// Each test gets its own temporary database through TempDatabase, so RemoveAlarm can save without
/// touching other tests' memos.
/// </summary>
public class AlarmTests : TempDatabase
{
    /// <summary>
    /// Read once when the class is first used, so every case's day offsets count from the same
    /// local date.
    /// </summary>
    private static readonly DateOnly Today = DateOnly.FromDateTime(DateTime.Now);
    private static readonly TimeOnly RingTime = new(10, 30);

    /// <summary>
    /// Turns a day offset into a date counted from Today, with null kept as null; for example -1
    /// gives yesterday and 2 gives the day after tomorrow.
    /// </summary>
    private static DateOnly? Day(int? offset) => offset is { } days ? Today.AddDays(days) : null;

    /// <summary>
    /// Builds a memo with only its alarm fields set; lastRung, start and end are day offsets passed
    /// through Day.
    /// </summary>
    private static MemoItem Alarm(AlarmTypeEnum type, TimeOnly? time, int? lastRung = null, int? start = null, int? end = null) => new()
    {
        AlarmRepeatType = type, AlarmTime = time, LastTriggeredDate = Day(lastRung), AlarmStartDate = Day(start), AlarmEndDate = Day(end),
    };

    /// <summary>
    /// The rows expect the next ring on the day after LastTriggeredDate, at RingTime, with Period
    /// held inside its window: start +2 and never rung gives +2, rung today with the window ending
    /// today stays at 0, and a window that ended at -2 after a ring at -3 gives -2.
    /// </summary>
    [Theory]
    [InlineData(AlarmTypeEnum.Once, -1, null, null, 0)]
    [InlineData(AlarmTypeEnum.Once, 0, null, null, 1)]
    [InlineData(AlarmTypeEnum.Daily, -1, null, null, 0)]
    [InlineData(AlarmTypeEnum.Daily, 0, null, null, 1)]
    [InlineData(AlarmTypeEnum.Period, null, 2, 5, 2)]
    [InlineData(AlarmTypeEnum.Period, -1, -2, 2, 0)]
    [InlineData(AlarmTypeEnum.Period, 0, -2, 2, 1)]
    [InlineData(AlarmTypeEnum.Period, 0, -2, 0, 0)]
    [InlineData(AlarmTypeEnum.Period, -3, -5, -2, -2)]
    public void AlarmAtGivesTheNextRing(AlarmTypeEnum type, int? lastRung, int? start, int? end, int expectedDay)
    {
        var memo = Alarm(type, RingTime, lastRung, start, end);

        // Compares the full DateTime, so both the day and the time of day must match.
        Assert.Equal(Today.AddDays(expectedDay).ToDateTime(RingTime), memo.AlarmAt);
    }

    [Fact]
    public void AlarmAtIsNullWithNoTime()
    {
        // A last-rung date alone is not enough: with no AlarmTime there is no next ring.
        Assert.Null(Alarm(AlarmTypeEnum.Daily, null, -1).AlarmAt);
    }

    [Fact]
    public void NewAlarmRingsTodayWhileItsTimeIsAheadElseTomorrow()
    {
        // TimeOnly.MaxValue is still ahead at nearly any moment of the day, so the new alarm is
        // expected today, and the flag set on the next line must be cleared.
        var ahead = Alarm(AlarmTypeEnum.Once, TimeOnly.MaxValue);
        ahead.IsAlarmTriggered = true;
        MemoAlarmService.SetAlarmTriggerDate(ahead);
        Assert.False(ahead.IsAlarmTriggered);
        Assert.Equal(Today.ToDateTime(TimeOnly.MaxValue), ahead.AlarmAt);

        // TimeOnly.MinValue has always passed by the time the test runs, so the ring moves to
        // tomorrow.
        var passed = Alarm(AlarmTypeEnum.Daily, TimeOnly.MinValue);
        MemoAlarmService.SetAlarmTriggerDate(passed);
        Assert.Equal(Today.AddDays(1).ToDateTime(TimeOnly.MinValue), passed.AlarmAt);
    }

    /// <summary>
    /// Due means the ring time has passed and the alarm has not rung today; Once is not due once it
    /// has rung, and Period is due only inside its window, so a window that starts tomorrow or
    /// ended yesterday is not due.
    /// </summary>
    [Theory]
    [InlineData(AlarmTypeEnum.Daily, false, -1, null, null, false, true)]
    [InlineData(AlarmTypeEnum.Daily, false, -1, null, null, true, false)]
    [InlineData(AlarmTypeEnum.Daily, false, 0, null, null, false, false)]
    [InlineData(AlarmTypeEnum.Once, false, -1, null, null, false, true)]
    [InlineData(AlarmTypeEnum.Once, true, -2, null, null, false, false)]
    [InlineData(AlarmTypeEnum.Period, false, -1, 1, 3, false, false)]
    [InlineData(AlarmTypeEnum.Period, false, -1, -5, -1, false, false)]
    [InlineData(AlarmTypeEnum.Period, false, -1, -3, 0, false, true)]
    [InlineData(AlarmTypeEnum.Period, false, 0, -3, 0, false, false)]
    public void DueRule(AlarmTypeEnum type, bool hasRung, int? lastRung, int? start, int? end, bool isTimeAhead, bool isDue)
    {
        // MaxValue stands for a time not yet reached today and MinValue for one already passed.
        var memo = Alarm(type, isTimeAhead ? TimeOnly.MaxValue : TimeOnly.MinValue, lastRung, start, end);
        memo.IsAlarmTriggered = hasRung;

        Assert.Equal(isDue, MemoAlarmService.IsDue(memo));
    }

    [Fact]
    public void RemoveAlarmClearsAndSaves()
    {
        var memo = Alarm(AlarmTypeEnum.Period, RingTime, -1, -2, 2);
        memo.IsAlarmTriggered = true;
        // Stored first, so RemoveAlarm has a row to save over.
        MemoDatabase.InsertMemo(memo);

        MemoAlarmService.Instance.RemoveAlarm(memo);

        // Read back from the database, and Assert.Single also shows that the save updated the row
        // instead of adding one.
        var stored = Assert.Single(MemoDatabase.GetAllMemos());
        Assert.Equal([null, null, null, null, false],
            new object?[] { stored.AlarmTime, stored.AlarmStartDate, stored.AlarmEndDate, stored.LastTriggeredDate, stored.IsAlarmTriggered });
        Assert.False(MemoAlarmService.IsDue(stored));
    }
}
