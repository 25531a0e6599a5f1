/*
 * The memos in memory, loaded from MemoDatabase when the program starts.
 */
using ezmemo.Models;

namespace StickerMemoApp.Data;

/// <summary>
/// Holds the program's memos.
/// </summary>
public class DataStore
{
    /// <summary>The one store of the program.</summary>
    public static DataStore Instance { get; } = new();

    /// <summary>The memos, in the order they were stored.</summary>
    public List<MemoItem> Memos { get; } = new();

    /// <summary>
    /// Reads every memo from the database, in place of those held.
    /// </summary>
    public void Load()
    {
        Memos.Clear();
        Memos.AddRange(MemoDatabase.GetAllMemos());
    }

    /// <summary>
    /// Holds a new memo.
    /// </summary>
    public void AddMemo(MemoItem memo)
    {
        Memos.Add(memo);
    }

    /// <summary>
    /// Drops a memo.
    /// </summary>
    public void RemoveMemo(MemoItem memo)
    {
        Memos.Remove(memo);
    }
}
