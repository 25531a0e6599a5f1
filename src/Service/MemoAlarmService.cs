/*
 * Schedules, rings and clears memo alarms. A timer started with the program checks every memo;
 * a due one is marked as rung today, its window opened, and its border set flashing.
 */
using System.Windows.Threading;
using ezmemo.Enums;
using ezmemo.Helper;
using ezmemo.Models;
using StickerMemoApp.Data;

namespace ezmemo.Service;

/// <summary>
/// Memo alarms.
/// </summary>
public class MemoAlarmService
{
    /// <summary>The one alarm service of the program.</summary>
    public static MemoAlarmService Instance { get; } = new();

    private DispatcherTimer? _timer;

    /// <summary>
    /// Right after an alarm is set: marks it not rung, and sets the last ring date so that AlarmAt
    /// gives today while today's alarm time is still ahead, else tomorrow.
    /// </summary>
    public static void SetAlarmTriggerDate(MemoItem memo)
    {
        var now = DateTime.Now;
        var today = DateOnly.FromDateTime(now);
        memo.IsAlarmTriggered = false;
        memo.LastTriggeredDate = TimeOnly.FromDateTime(now) < memo.AlarmTime ? today.AddDays(-1) : today;
    }

    /// <summary>
    /// Turns the memo's alarm off and saves it.
    /// </summary>
    public void RemoveAlarm(MemoItem memo)
    {
        memo.AlarmTime = null;
        memo.AlarmStartDate = null;
        memo.AlarmEndDate = null;
        memo.LastTriggeredDate = null;
        memo.IsAlarmTriggered = false;
        MemoHelper.UpdateMemo(memo);
    }

    /// <summary>
    /// True when the memo's alarm should ring now.
    /// </summary>
    public static bool IsDue(MemoItem memo)
    {
        var now = DateTime.Now;
        var today = DateOnly.FromDateTime(now);
        if (memo.AlarmTime is null || memo.IsTrashed || memo.LastTriggeredDate >= today)
            return false;
        if (memo.AlarmRepeatType == AlarmTypeEnum.Once && memo.IsAlarmTriggered)
            return false;
        if (memo.AlarmRepeatType == AlarmTypeEnum.Period && (today < memo.AlarmStartDate || today > memo.AlarmEndDate))
            return false;
        return memo.AlarmAt <= now;
    }

    /// <summary>
    /// Starts checking the memos every few seconds.
    /// </summary>
    public void Start()
    {
        _timer = new DispatcherTimer { Interval = TimeSpan.FromSeconds(5) };
        _timer.Tick += (_, _) => CheckAlarms();
        _timer.Start();
    }

    private void CheckAlarms()
    {
        foreach (var memo in DataStore.Instance.Memos.Where(IsDue).ToList())
        {
            memo.LastTriggeredDate = DateOnly.FromDateTime(DateTime.Now);
            memo.IsAlarmTriggered = true;
            MemoHelper.UpdateMemo(memo);

            var window = MemoHelper.OpenMemo(memo);
            window.IsProcessingAlarms = true;
            window.BeginPerimeterRepeat(memo.Id);
        }
    }
}
