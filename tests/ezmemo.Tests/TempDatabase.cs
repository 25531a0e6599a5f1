/*
 * Points MemoDatabase at a new temporary file for each test, and deletes it after.
 */
using System.Data.SQLite;
using StickerMemoApp.Data;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace ezmemo.Tests;

/// <summary>
/// Base of the tests that use the database.
/// </summary>
public abstract class TempDatabase : IDisposable
{
    /// <summary>Uses a new database file.</summary>
    protected TempDatabase()
    {
        MemoDatabase.DatabasePath = Path.Combine(Path.GetTempPath(), $"ezmemo-test-{Guid.NewGuid():N}.db");
    }

    /// <summary>Deletes the file.</summary>
    public void Dispose()
    {
        SQLiteConnection.ClearAllPools();
        File.Delete(MemoDatabase.DatabasePath);
    }
}
