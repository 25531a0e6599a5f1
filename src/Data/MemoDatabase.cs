/*
 * The program's SQLite database: memos, their images, settings by key and the action log, in one
 * file under the user's local application data. The tables are made when the file is first used.
 */
using System.Data.SQLite;
using System.Globalization;
using System.IO;
using ezmemo.Enums;
using ezmemo.Models;

namespace StickerMemoApp.Data;

/// <summary>
/// Reads and writes the memo database.
/// </summary>
public static class MemoDatabase
{
    private static string _databasePath = Path.Combine(
        Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "ezmemo", "ezmemo.db");
    private static bool _isCreated;

    /// <summary>
    /// The database file; set it to use another one.
    /// </summary>
    public static string DatabasePath
    {
        get => _databasePath;
        set
        {
            _databasePath = value;
            _isCreated = false;
        }
    }

    private const string MemoColumns =
        "Title, GroupName, Content, ContentTextOnly, Width, Height, LeftPos, TopPos, Opacity, IsOpen, IsPinned, " +
        "IsLocked, BackgroundColor, IsTrashed, TrashedAt, PasswordHash, AlarmRepeatType, AlarmTime, AlarmStartDate, " +
        "AlarmEndDate, IsAlarmTriggered, LastTriggeredDate, CreatedAt, UpdatedAt";

    private static SQLiteConnection Open()
    {
        Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(_databasePath))!);
        var connection = new SQLiteConnection($"Data Source={_databasePath}");
        connection.Open();
        if (!_isCreated)
        {
            Execute(connection, @"
CREATE TABLE IF NOT EXISTS memos (Id INTEGER PRIMARY KEY AUTOINCREMENT, Title TEXT, GroupName TEXT, Content TEXT,
  ContentTextOnly TEXT, Width REAL, Height REAL, LeftPos REAL, TopPos REAL, Opacity REAL, IsOpen INTEGER,
  IsPinned INTEGER, IsLocked INTEGER, BackgroundColor TEXT, IsTrashed INTEGER, TrashedAt TEXT, PasswordHash TEXT,
  AlarmRepeatType INTEGER, AlarmTime TEXT, AlarmStartDate TEXT, AlarmEndDate TEXT, IsAlarmTriggered INTEGER,
  LastTriggeredDate TEXT, CreatedAt TEXT, UpdatedAt TEXT);
CREATE TABLE IF NOT EXISTS memo_images (Id INTEGER PRIMARY KEY AUTOINCREMENT, MemoId INTEGER NOT NULL, Data BLOB NOT NULL);
CREATE TABLE IF NOT EXISTS settings (Key TEXT PRIMARY KEY, Value TEXT);
CREATE TABLE IF NOT EXISTS action_log (Id INTEGER PRIMARY KEY AUTOINCREMENT, EventName TEXT NOT NULL,
  TriggerSource TEXT NOT NULL, SubType TEXT, CreatedAt TEXT NOT NULL);");
            _isCreated = true;
        }
        return connection;
    }

    private static SQLiteCommand Command(SQLiteConnection connection, string sql, params (string Name, object? Value)[] parameters)
    {
        var command = new SQLiteCommand(sql, connection);
        foreach (var (name, value) in parameters)
            command.Parameters.AddWithValue(name, value ?? DBNull.Value);
        return command;
    }

    private static void Execute(SQLiteConnection connection, string sql, params (string Name, object? Value)[] parameters)
    {
        using var command = Command(connection, sql, parameters);
        command.ExecuteNonQuery();
    }

    private static int Insert(string sql, params (string Name, object? Value)[] parameters)
    {
        using var connection = Open();
        using var command = Command(connection, sql + "; SELECT last_insert_rowid();", parameters);
        return Convert.ToInt32(command.ExecuteScalar());
    }

    /// <summary>
    /// Makes the database file and its tables when they don't exist yet.
    /// </summary>
    public static void Initialize()
    {
        using var connection = Open();
    }

    /// <summary>
    /// Every stored memo, oldest first.
    /// </summary>
    public static List<MemoItem> GetAllMemos()
    {
        var memos = new List<MemoItem>();
        using var connection = Open();
        using var command = Command(connection, $"SELECT Id, {MemoColumns} FROM memos ORDER BY Id");
        using var reader = command.ExecuteReader();
        while (reader.Read())
        {
            string? Text(string column) => reader[column] is string value ? value : null;
            memos.Add(new MemoItem
            {
                Id = Convert.ToInt32(reader["Id"]),
                Title = Text("Title")!,
                GroupName = Text("GroupName")!,
                Content = Text("Content")!,
                ContentTextOnly = Text("ContentTextOnly")!,
                Width = Convert.ToDouble(reader["Width"]),
                Height = Convert.ToDouble(reader["Height"]),
                Left = Convert.ToDouble(reader["LeftPos"]),
                Top = Convert.ToDouble(reader["TopPos"]),
                Opacity = Convert.ToDouble(reader["Opacity"]),
                IsOpen = Convert.ToBoolean(reader["IsOpen"]),
                IsPinned = Convert.ToBoolean(reader["IsPinned"]),
                IsLocked = Convert.ToBoolean(reader["IsLocked"]),
                BackgroundColor = Text("BackgroundColor")!,
                IsTrashed = Convert.ToBoolean(reader["IsTrashed"]),
                TrashedAt = Text("TrashedAt") is { } trashedAt ? DateTime.Parse(trashedAt, CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind) : null,
                PasswordHash = Text("PasswordHash")!,
                AlarmRepeatType = (AlarmTypeEnum)Convert.ToInt32(reader["AlarmRepeatType"]),
                AlarmTime = Text("AlarmTime") is { } alarmTime ? TimeOnly.Parse(alarmTime, CultureInfo.InvariantCulture) : null,
                AlarmStartDate = Text("AlarmStartDate") is { } startDate ? DateOnly.Parse(startDate, CultureInfo.InvariantCulture) : null,
                AlarmEndDate = Text("AlarmEndDate") is { } endDate ? DateOnly.Parse(endDate, CultureInfo.InvariantCulture) : null,
                IsAlarmTriggered = Convert.ToBoolean(reader["IsAlarmTriggered"]),
                LastTriggeredDate = Text("LastTriggeredDate") is { } lastDate ? DateOnly.Parse(lastDate, CultureInfo.InvariantCulture) : null,
                CreatedAt = Text("CreatedAt") is { } createdAt ? DateTime.Parse(createdAt, CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind) : null,
                UpdatedAt = Text("UpdatedAt") is { } updatedAt ? DateTime.Parse(updatedAt, CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind) : null,
            });
        }
        return memos;
    }

    private static (string Name, object? Value)[] MemoParameters(MemoItem memo) =>
    [
        ("@Id", memo.Id), ("@Title", memo.Title), ("@GroupName", memo.GroupName), ("@Content", memo.Content),
        ("@ContentTextOnly", memo.ContentTextOnly), ("@Width", memo.Width), ("@Height", memo.Height),
        ("@LeftPos", memo.Left), ("@TopPos", memo.Top), ("@Opacity", memo.Opacity), ("@IsOpen", memo.IsOpen),
        ("@IsPinned", memo.IsPinned), ("@IsLocked", memo.IsLocked), ("@BackgroundColor", memo.BackgroundColor),
        ("@IsTrashed", memo.IsTrashed), ("@TrashedAt", memo.TrashedAt?.ToString("o", CultureInfo.InvariantCulture)),
        ("@PasswordHash", memo.PasswordHash), ("@AlarmRepeatType", (int)memo.AlarmRepeatType),
        ("@AlarmTime", memo.AlarmTime?.ToString("HH:mm:ss", CultureInfo.InvariantCulture)),
        ("@AlarmStartDate", memo.AlarmStartDate?.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture)),
        ("@AlarmEndDate", memo.AlarmEndDate?.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture)),
        ("@IsAlarmTriggered", memo.IsAlarmTriggered),
        ("@LastTriggeredDate", memo.LastTriggeredDate?.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture)),
        ("@CreatedAt", memo.CreatedAt?.ToString("o", CultureInfo.InvariantCulture)),
        ("@UpdatedAt", memo.UpdatedAt?.ToString("o", CultureInfo.InvariantCulture)),
    ];

    /// <summary>
    /// Stores a new memo and gives it its id.
    /// </summary>
    public static int InsertMemo(MemoItem memo)
    {
        var values = string.Join(", ", MemoColumns.Split(", ").Select(column => "@" + column));
        memo.Id = Insert($"INSERT INTO memos ({MemoColumns}) VALUES ({values})", MemoParameters(memo));
        return memo.Id;
    }

    /// <summary>
    /// Saves every field of a stored memo.
    /// </summary>
    public static void UpdateMemo(MemoItem memo)
    {
        var assignments = string.Join(", ", MemoColumns.Split(", ").Select(column => $"{column} = @{column}"));
        using var connection = Open();
        Execute(connection, $"UPDATE memos SET {assignments} WHERE Id = @Id", MemoParameters(memo));
    }

    /// <summary>
    /// Deletes a memo and its images.
    /// </summary>
    public static void DeleteMemo(int id)
    {
        using var connection = Open();
        Execute(connection, "DELETE FROM memo_images WHERE MemoId = @Id; DELETE FROM memos WHERE Id = @Id", ("@Id", id));
    }

    /// <summary>
    /// The images of a memo, as ids and bytes, in the order they were added.
    /// </summary>
    public static List<(int Id, byte[] Data)> GetMemoImages(int memoId)
    {
        var images = new List<(int, byte[])>();
        using var connection = Open();
        using var command = Command(connection, "SELECT Id, Data FROM memo_images WHERE MemoId = @MemoId ORDER BY Id", ("@MemoId", memoId));
        using var reader = command.ExecuteReader();
        while (reader.Read())
            images.Add((Convert.ToInt32(reader["Id"]), (byte[])reader["Data"]));
        return images;
    }

    /// <summary>
    /// Stores an image of a memo and returns its id.
    /// </summary>
    public static int InsertMemoImage(int memoId, byte[] data)
    {
        return Insert("INSERT INTO memo_images (MemoId, Data) VALUES (@MemoId, @Data)", ("@MemoId", memoId), ("@Data", data));
    }

    /// <summary>
    /// Deletes one image.
    /// </summary>
    public static void DeleteMemoImage(int id)
    {
        using var connection = Open();
        Execute(connection, "DELETE FROM memo_images WHERE Id = @Id", ("@Id", id));
    }

    /// <summary>
    /// The text stored under a setting key, or null.
    /// </summary>
    public static string? GetSetting(string key)
    {
        using var connection = Open();
        using var command = Command(connection, "SELECT Value FROM settings WHERE Key = @Key", ("@Key", key));
        return command.ExecuteScalar() as string;
    }

    /// <summary>
    /// Stores the text under a setting key.
    /// </summary>
    public static void SetSetting(string key, string value)
    {
        using var connection = Open();
        Execute(connection, "INSERT OR REPLACE INTO settings (Key, Value) VALUES (@Key, @Value)", ("@Key", key), ("@Value", value));
    }

    /// <summary>
    /// Adds a row to the action log.
    /// </summary>
    public static void AddLog(string eventName, string triggerSource, string? subType)
    {
        using var connection = Open();
        Execute(connection, "INSERT INTO action_log (EventName, TriggerSource, SubType, CreatedAt) VALUES (@EventName, @TriggerSource, @SubType, @CreatedAt)",
            ("@EventName", eventName), ("@TriggerSource", triggerSource), ("@SubType", subType),
            ("@CreatedAt", DateTime.Now.ToString("o", CultureInfo.InvariantCulture)));
    }
}
