/*
 * The update prompt's window; AlertUpdateViewModel does the work and says when to close.
 */
using System.Windows;
using ezmemo.ViewModel;

namespace ezmemo.Main;

/// <summary>
/// Offers a newer version.
/// </summary>
public partial class AlertUpdateWindow : Window
{
    /// <summary>
    /// Shows the view model and closes on its EventClose.
    /// </summary>
    public AlertUpdateWindow(AlertUpdateViewModel viewModel)
    {
        InitializeComponent();
        DataContext = viewModel;
        viewModel.EventClose += (_, _) => Close();
    }
}
