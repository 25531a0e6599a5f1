/*
 * The program's own message box: a message with OK, and Cancel too when it asks to confirm.
 */
using System.Windows;

namespace ezmemo.CustomView;

/// <summary>
/// A modal message; OK closes it with DialogResult true.
/// </summary>
public partial class CustomMessageBox : Window
{
    /// <summary>
    /// Shows the message, with Cancel when isConfirm, under the title when one is given.
    /// </summary>
    public CustomMessageBox(string message, bool isConfirm = false, string? title = null)
    {
        InitializeComponent();
        MessageText.Text = message;
        CancelButton.Visibility = isConfirm ? Visibility.Visible : Visibility.Collapsed;
        if (title != null) Title = title;
    }

    private void OkButton_Click(object sender, RoutedEventArgs e)
    {
        DialogResult = true;
    }
}
