/*
 * The main window: its two buttons show every stored memo or hide every open one, and are shown
 * by MainWindowViewModel from whether the memos are open.
 */
using System.ComponentModel;
using System.Windows;
using ezmemo.Helper;
using ezmemo.ViewModel;
using StickerMemoApp.Data;

namespace ezmemo.Main;

/// <summary>
/// The program's main window.
/// </summary>
public partial class MainWindow : Window
{
    private readonly MainWindowViewModel _viewModel = new();

    /// <summary>
    /// Follows every memo window that opens or closes.
    /// </summary>
    public MainWindow()
    {
        InitializeComponent();
        DataContext = _viewModel;
        MemoHelper.OpenStateChanged += UpdateMenuVisibility;
        UpdateMenuVisibility();
    }

    private void UpdateMenuVisibility()
    {
        _viewModel.UpdateMenuVisibility(MemoHelper.GetOpenState(DataStore.Instance.Memos));
    }

    private void ShowMemos_Click(object sender, RoutedEventArgs e)
    {
        if (DataStore.Instance.Memos.Count == 0)
            MemoHelper.CreateMemo();
        foreach (var memo in DataStore.Instance.Memos.Where(memo => !memo.IsOpen).ToList())
            MemoHelper.OpenMemo(memo);
    }

    private void HideMemos_Click(object sender, RoutedEventArgs e)
    {
        foreach (var memo in DataStore.Instance.Memos.Where(memo => memo.IsOpen).ToList())
            MemoHelper.CloseMemo(memo);
    }

    private void MainWindow_Closing(object? sender, CancelEventArgs e)
    {
        App.AppInstance.IsAppExiting = true;
    }
}
