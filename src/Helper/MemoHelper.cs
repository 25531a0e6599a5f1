/*
 * Saves memos, writes the action log, and opens, closes and creates memo windows.
 */
using System.Windows;
using ezmemo.Enums;
using ezmemo.Models;
using Fenravik.Core.Enums;
using StickerMemoApp.Data;

namespace ezmemo.Helper;

/// <summary>
/// Memo jobs shared by the windows.
/// </summary>
public static class MemoHelper
{
    /// <summary>
    /// Raised whenever a memo window opens or closes.
    /// </summary>
    public static event Action? OpenStateChanged;

    /// <summary>
    /// Saves the memo.
    /// </summary>
    public static void UpdateMemo(MemoItem memo)
    {
        MemoDatabase.UpdateMemo(memo);
    }

    /// <summary>
    /// Adds a row to the action log.
    /// </summary>
    public static void LogMemoAction(EventCallNameEnum eventCallName, TriggerSourceEnum triggerSource, SubTypeEnum? subType = null)
    {
        MemoDatabase.AddLog(eventCallName.ToString(), triggerSource.ToString(), subType?.ToString());
    }

    /// <summary>
    /// True when every stored memo is open, false when none is, null otherwise.
    /// </summary>
    public static bool? GetOpenState(IReadOnlyCollection<MemoItem> memos)
    {
        if (memos.Any(memo => memo.IsOpen) == false)
            return false;
        return memos.All(memo => memo.IsOpen) ? true : null;
    }

    /// <summary>
    /// Shows the memo's window, or brings its open window forward, and saves it as open.
    /// </summary>
    public static MemoWindow OpenMemo(MemoItem memo)
    {
        var window = Application.Current.Windows.OfType<MemoWindow>().FirstOrDefault(w => w.MemoId == memo.Id);
        memo.IsOpen = true;
        UpdateMemo(memo);
        if (window != null)
        {
            window.Activate();
            return window;
        }

        window = new MemoWindow(memo);
        window.Closed += (_, _) => OpenStateChanged?.Invoke();
        window.Show();
        OpenStateChanged?.Invoke();
        return window;
    }

    /// <summary>
    /// Saves the memo as closed and closes its window.
    /// </summary>
    public static void CloseMemo(MemoItem memo)
    {
        memo.IsOpen = false;
        UpdateMemo(memo);
        Application.Current.Windows.OfType<MemoWindow>().FirstOrDefault(w => w.MemoId == memo.Id)?.Close();
    }

    /// <summary>
    /// Stores a new empty memo and opens it.
    /// </summary>
    public static MemoItem CreateMemo()
    {
        var memo = new MemoItem
        {
            Title = "",
            Content = "",
            ContentTextOnly = "",
            Width = 300,
            Height = 300,
            Left = 100,
            Top = 100,
            Opacity = 1,
            BackgroundColor = "#FFE97F",
            CreatedAt = DateTime.Now,
            UpdatedAt = DateTime.Now,
        };
        MemoDatabase.InsertMemo(memo);
        DataStore.Instance.AddMemo(memo);
        OpenMemo(memo);
        return memo;
    }
}
