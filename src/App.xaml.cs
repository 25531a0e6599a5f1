/*
 * The program's start: the database is made ready, the memos are loaded, the main window and every
 * memo stored open are shown, the alarm check starts, and a newer version is offered.
 */
using System.Reflection;
using System.Windows;
using ezmemo.Helper;
using ezmemo.Main;
using ezmemo.Service;
using ezmemo.ViewModel;
using Fenravik.Core.Manager;
using StickerMemoApp.Data;

namespace ezmemo;

/// <summary>
/// The application.
/// </summary>
public partial class App : Application
{
    /// <summary>The running application.</summary>
    public static App AppInstance => (App)Current;

    /// <summary>
    /// True once the program has begun to end, so closing memo windows keep their open state.
    /// </summary>
    public bool IsAppExiting { get; set; }

    /// <summary>
    /// Opens the stored memos, or a new one when none is stored.
    /// </summary>
    protected override void OnStartup(StartupEventArgs e)
    {
        base.OnStartup(e);
        MemoDatabase.Initialize();
        DataStore.Instance.Load();

        MainWindow = new MainWindow();
        MainWindow.Show();

        if (DataStore.Instance.Memos.Count == 0)
        {
            MemoHelper.CreateMemo();
        }
        else
        {
            foreach (var memo in DataStore.Instance.Memos.Where(memo => memo.IsOpen).ToList())
                MemoHelper.OpenMemo(memo);
        }

        MemoAlarmService.Instance.Start();

        var currentVersion = Assembly.GetExecutingAssembly().GetName().Version!;
        var release = UpdateManager.GetLatestRelease();
        if (RemindFlagHelper.IsUpdatePromptDue(currentVersion, release))
            new AlertUpdateWindow(new AlertUpdateViewModel(currentVersion.ToString(3), release!)).Show();
    }

    private void App_SessionEnding(object sender, SessionEndingCancelEventArgs e)
    {
        IsAppExiting = true;
    }
}
