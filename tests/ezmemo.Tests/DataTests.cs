/*
 * The data layer: memos, images, settings and the action log in SQLite, the memo store, and the
 * helpers that the memo window saves and locks through.
 */
using System.Data.SQLite;
using ezmemo.Common;
using ezmemo.Enums;
using ezmemo.Helper;
using ezmemo.Models;
using Fenravik.Core.Enums;
using StickerMemoApp.Data;

namespace ezmemo.Tests;

/// <summary>
/// Each test gets a new database file from TempDatabase.
/// </summary>
public class DataTests : TempDatabase
{
    /// <summary>
    /// Fills the fields that these tests give a value on insert; the rest keep MemoItem's defaults.
    /// </summary>
    private static MemoItem NewMemo(string title = "") => new()
    {
        Title = title, Content = "", ContentTextOnly = "", Width = 300, Height = 300, Opacity = 1, BackgroundColor = "#FFE97F",
    };

    [Fact]
    public void MemoComesBackWithEveryField()
    {
        var memo = NewMemo("first");
        // Inserted before the edits, so the later values reach storage only through
        // MemoHelper.UpdateMemo.
        MemoDatabase.InsertMemo(memo);
        memo.Title = "shopping";
        memo.GroupName = "home";
        memo.Content = "<FlowDocument />";
        memo.ContentTextOnly = "milk";
        // A fractional width, a negative Left and an opacity below 1 check that storage keeps
        // these values as given.
        memo.Width = 320.5;
        memo.Height = 240;
        memo.Left = -12;
        memo.Top = 48;
        memo.Opacity = 0.6;
        memo.IsOpen = true;
        memo.IsPinned = false;
        memo.IsLocked = true;
        memo.BackgroundColor = "#8FC4FF";
        memo.IsTrashed = false;
        // Times with seconds check that dates come back at second precision.
        memo.TrashedAt = new DateTime(2026, 3, 4, 5, 6, 7);
        memo.PasswordHash = "hash";
        memo.AlarmRepeatType = AlarmTypeEnum.Period;
        memo.AlarmTime = new TimeOnly(9, 15);
        memo.AlarmStartDate = new DateOnly(2026, 1, 2);
        memo.AlarmEndDate = new DateOnly(2026, 1, 9);
        memo.IsAlarmTriggered = true;
        memo.LastTriggeredDate = new DateOnly(2026, 1, 3);
        memo.CreatedAt = new DateTime(2026, 1, 1, 8, 0, 0);
        memo.UpdatedAt = new DateTime(2026, 1, 2, 9, 30, 15);
        MemoHelper.UpdateMemo(memo);

        var stored = Assert.Single(MemoDatabase.GetAllMemos());
        // Compares every writable property by reflection, so a property added to MemoItem is
        // checked here with no change to the test.
        foreach (var property in typeof(MemoItem).GetProperties().Where(p => p.CanWrite))
            Assert.Equal(property.GetValue(memo), property.GetValue(stored));
    }

    [Fact]
    public void ImagesAreListedDeletedAndGoWithTheirMemo()
    {
        var memo = NewMemo();
        var other = NewMemo();
        MemoDatabase.InsertMemo(memo);
        MemoDatabase.InsertMemo(other);
        // InsertMemoImage returns the new image's id, which the list and delete checks below
        // compare against.
        var first = MemoDatabase.InsertMemoImage(memo.Id, [1, 2, 3]);
        var second = MemoDatabase.InsertMemoImage(memo.Id, [4]);
        MemoDatabase.InsertMemoImage(other.Id, [5]);

        var images = MemoDatabase.GetMemoImages(memo.Id);
        // Expects images listed in the order they were inserted, with their bytes unchanged:
        // [1,2,3] followed by [4].
        Assert.Equal([first, second], images.Select(image => image.Id));
        Assert.Equal([1, 2, 3, 4], images.SelectMany(image => image.Data));

        MemoDatabase.DeleteMemoImage(first);
        Assert.Equal(second, Assert.Single(MemoDatabase.GetMemoImages(memo.Id)).Id);

        // Deleting a memo takes its images with it, while the other memo and its image stay.
        MemoDatabase.DeleteMemo(memo.Id);
        Assert.Empty(MemoDatabase.GetMemoImages(memo.Id));
        Assert.Single(MemoDatabase.GetMemoImages(other.Id));
        Assert.Equal(other.Id, Assert.Single(MemoDatabase.GetAllMemos()).Id);
    }

    [Fact]
    public void DataStoreLoadsAndRemovesMemos()
    {
        MemoDatabase.InsertMemo(NewMemo("a"));
        MemoDatabase.InsertMemo(NewMemo("b"));

        // DataStore.Instance is shared by all tests, so Load refills it from this test's file; the
        // titles are expected in insert order.
        DataStore.Instance.Load();
        Assert.Equal(["a", "b"], DataStore.Instance.Memos.Select(m => m.Title));

        DataStore.Instance.RemoveMemo(DataStore.Instance.Memos[0]);
        Assert.Equal("b", Assert.Single(DataStore.Instance.Memos).Title);
    }

    [Fact]
    public void LogMemoActionWritesItsRow()
    {
        // The second call leaves out the sub type, which is expected to be stored as NULL.
        MemoHelper.LogMemoAction(EventCallNameEnum.memo_deleted, TriggerSourceEnum.memo_close_button, SubTypeEnum.delete);
        MemoHelper.LogMemoAction(EventCallNameEnum.password_set, TriggerSourceEnum.UserAction);

        // Reads action_log directly, because the assertion covers the stored text rather than
        // anything MemoHelper reads back.
        using var connection = new SQLiteConnection($"Data Source={MemoDatabase.DatabasePath}");
        connection.Open();
        using var command = new SQLiteCommand("SELECT EventName, TriggerSource, SubType FROM action_log ORDER BY Id", connection);
        using var reader = command.ExecuteReader();
        var rows = new List<(object, object, object)>();
        while (reader.Read())
            rows.Add((reader[0], reader[1], reader[2]));
        // Enum values are expected as their names; the object cast gives the array the same tuple
        // type as rows.
        Assert.Equal([("memo_deleted", "memo_close_button", "delete"), ("password_set", "UserAction", (object)DBNull.Value)], rows);
    }

    [Fact]
    public void HashPasswordIsSha256Hex()
    {
        // Expects the lowercase 64-digit hex form of the digest.
        Assert.Equal("03a8b86d25d6a428f0d77f506bb86cd40a0c2ffc0652853bf4ed4cd6b1577faf", Utils.HashPassword("1234"));
    }

    [Fact]
    public void MakeLockTitleTakesTitleElseFirstTextLine()
    {
        Assert.Equal("Bank", Utils.MakeLockTitle("Bank", "pin 1234"));
        // A blank title falls back to the first line with text, trimmed: the lines "" and "  " are
        // skipped, and " pin 1234" becomes "pin 1234".
        Assert.Equal("pin 1234", Utils.MakeLockTitle("  ", "\r\n  \r\n pin 1234\r\nmore"));
    }

    [Fact]
    public async Task MutexHelperSeesAHeldMutexAndTimesOut()
    {
        // A fresh name, so no mutex already held on the machine can affect the first check.
        var name = "ezmemo-test-" + Guid.NewGuid().ToString("N");
        // With no such mutex, the wait gives up after 300 ms and returns false.
        Assert.False(await MutexHelper.WaitForMutexToExist(name, 300));

        // Created and owned here, and released when the test ends.
        using var mutex = new Mutex(true, name);
        Assert.True(MutexHelper.MutexExists(name));
        Assert.True(await MutexHelper.WaitForMutexToExist(name, 300));
    }
}
