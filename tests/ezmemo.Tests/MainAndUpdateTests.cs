/*
 * The main window's open-state rule, and the update prompt: its start-up rule, remind later and a
 * failed update.
 */
using System.ComponentModel;
using System.Globalization;
using ezmemo.Helper;
using ezmemo.Models;
using ezmemo.Properties;
using ezmemo.ViewModel;
using Fenravik.Core.Models.Response;

namespace ezmemo.Tests;

public class MainAndUpdateTests : TempDatabase
{
    /// <summary>
    /// Notes are keyed by the running culture's name, the shape ResponseGetUpdatorModel gives
    /// Release_info.
    /// </summary>
    private static ResponseGetUpdatorModel Release(string version) => new()
    {
        Latest_version = version,
        Release_info = { [CultureInfo.CurrentCulture.Name] = new ReleaseInfoModel { Release_content = "notes" } },
    };

    /// <summary>
    /// GetOpenState returns false for an empty list, null when only some memos are open, and true
    /// when all are.
    /// </summary>
    [Theory]
    [InlineData(new bool[0], false)]
    [InlineData(new[] { true, false }, null)]
    [InlineData(new[] { true, true }, true)]
    public void OpenStateIsTrueWhenAllOpenFalseWhenNoneElseNull(bool[] open, bool? expected)
    {
        Assert.Equal(expected, MemoHelper.GetOpenState(open.Select(isOpen => new MemoItem { IsOpen = isOpen }).ToList()));
    }

    [Fact]
    public void UpdatePromptNeedsANewerVersionAndNoReminderAhead()
    {
        var current = new Version(1, 2, 0, 0);
        Assert.True(RemindFlagHelper.IsUpdatePromptDue(current, Release("1.3.0")));
        Assert.False(RemindFlagHelper.IsUpdatePromptDue(current, Release("1.2.0")));
        Assert.False(RemindFlagHelper.IsUpdatePromptDue(current, null));

        // A reminder an hour ahead holds the prompt back, and once that time has passed the prompt
        // is due again.
        RemindFlagHelper.SaveRemindFlag(new RemindFlagModel { NextDisplayDate_ManualUpdate = DateTime.UtcNow.AddHours(1) });
        Assert.False(RemindFlagHelper.IsUpdatePromptDue(current, Release("1.3.0")));

        RemindFlagHelper.SaveRemindFlag(new RemindFlagModel { NextDisplayDate_ManualUpdate = DateTime.UtcNow.AddHours(-1) });
        Assert.True(RemindFlagHelper.IsUpdatePromptDue(current, Release("1.3.0")));
    }

    /// <summary>
    /// Next stores a reminder 1 or 7 days ahead, depending on Next1Week, and raises EventClose.
    /// </summary>
    [Theory]
    [InlineData(false, 1)]
    [InlineData(true, 7)]
    public void NextStoresTheRemindDateAndCloses(bool next1Week, int days)
    {
        var viewModel = new AlertUpdateViewModel("1.2.0", Release("1.3.0")) { Next1Week = next1Week };
        var closed = false;
        viewModel.EventClose += (_, _) => closed = true;

        viewModel.NextCommand.Execute(null);

        var remindDate = RemindFlagHelper.GetRemindFlag().NextDisplayDate_ManualUpdate!.Value;
        // The window runs from one minute before the expected time up to it, because the stored
        // time was taken from UtcNow before this check.
        Assert.InRange(remindDate, DateTime.UtcNow.AddDays(days).AddMinutes(-1), DateTime.UtcNow.AddDays(days));
        Assert.True(closed);
    }

    [Fact]
    public async Task UpdateWithNoInstallerFailsAndStopsLoading()
    {
        var viewModel = new AlertUpdateViewModel("1.2.0", Release("1.3.0"));
        var loading = new List<bool>();
        ((INotifyPropertyChanged)viewModel).PropertyChanged += (_, e) =>
        {
            if (e.PropertyName == nameof(AlertUpdateViewModel.IsLoading)) loading.Add(viewModel.IsLoading);
        };

        // Execute returns before the update finishes, so the loop polls every 100 ms, for up to 30
        // s, until IsLoading has changed twice.
        viewModel.UpdateCommand.Execute(null);
        for (var waited = 0; loading.Count < 2 && waited < 30_000; waited += 100)
            await Task.Delay(100);

        // Loading is expected to go on and then off, ending on the failure message.
        Assert.Equal([true, false], loading);
        Assert.Equal(Resources.Update_Failed, viewModel.LoadingInstallMessage);
    }
}
