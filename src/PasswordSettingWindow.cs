/*
 * Runs a modal dialog that collects a memo title and a password typed twice. Each field has an
 * overlaid placeholder that is shown only while the field is empty and unfocused, and it is
 * refreshed on every change and focus move. Confirm validates the password and shows an owned
 * CustomMessageBox for the first failed check. On success it copies the entries into MemoTitle and
 * Password, closes with DialogResult true and logs a password_set user action.
 */
using System.Windows;
using System.Windows.Input;

namespace ezmemo
{
    public partial class PasswordSettingWindow : Window
    {
        /// <summary>
        /// Taken from the constructor argument and overwritten with the textbox text only on a
        /// successful confirm; after a cancel it keeps its first value, or null with the
        /// parameterless constructor.
        /// </summary>
        public string MemoTitle { get; set; }
        /// <summary>
        /// Assigned only on a successful confirm, so it stays null when the dialog is cancelled or
        /// closed without confirming.
        /// </summary>
        public string Password { get; set; }

        public PasswordSettingWindow()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Chains to the parameterless constructor so InitializeComponent has created
        /// PasswordTitleTextBox before its text is set.
        /// </summary>
        public PasswordSettingWindow(string currentTitle)
            : this()
        {
            PasswordTitleTextBox.Text = currentTitle;
            MemoTitle = currentTitle;
        }

        /// <summary>
        /// Runs in the tunnelling preview phase before the focused field sees the key, so marking
        /// Ctrl+V or Ctrl+S handled stops those keystrokes from reaching any input. HasFlag also
        /// matches extra modifiers, so Ctrl+Shift+V is swallowed as well.
        /// </summary>
        private void Window_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.V && Keyboard.Modifiers.HasFlag(ModifierKeys.Control))
            {
                e.Handled = true;
            }

            if (e.Key == Key.S && Keyboard.Modifiers.HasFlag(ModifierKeys.Control))
            {
                e.Handled = true;
            }
        }

        private void PasswordTitleTextBox_TextChanged(object sender, System.Windows.Controls.TextChangedEventArgs e)
        {
            UpdatePasswordTitlePlaceholderVisibility();
        }

        private void PasswordTitleTextBox_GotFocus(object sender, RoutedEventArgs e)
        {
            UpdatePasswordTitlePlaceholderVisibility();
        }

        private void PasswordTitleTextBox_LostFocus(object sender, RoutedEventArgs e)
        {
            UpdatePasswordTitlePlaceholderVisibility();
        }

        private void UpdatePasswordTitlePlaceholderVisibility()
        {
            // IsNullOrWhiteSpace treats a title of only spaces as empty, so the placeholder
            // returns once focus leaves; while the box is focused the placeholder is always
            // collapsed.
            PasswordTitlePlaceholder.Visibility = string.IsNullOrWhiteSpace(PasswordTitleTextBox.Text) && !PasswordTitleTextBox.IsFocused
                ? Visibility.Visible
                : Visibility.Collapsed;
        }

        private void PasswordBox1_PasswordChanged(object sender, RoutedEventArgs e)
        {
            UpdatePasswordBox1PlaceholderVisibility();
        }

        private void PasswordBox1_GotFocus(object sender, RoutedEventArgs e)
        {
            UpdatePasswordBox1PlaceholderVisibility();
        }

        private void PasswordBox1_LostFocus(object sender, RoutedEventArgs e)
        {
            UpdatePasswordBox1PlaceholderVisibility();
        }

        private void UpdatePasswordBox1PlaceholderVisibility()
        {
            // Unlike the title check, a password made only of spaces is not empty here, so the
            // placeholder stays hidden.
            PasswordBox1Placeholder.Visibility = string.IsNullOrEmpty(PasswordBox1.Password) && !PasswordBox1.IsFocused
                ? Visibility.Visible
                : Visibility.Collapsed;
        }

        private void PasswordBox2_PasswordChanged(object sender, RoutedEventArgs e)
        {
            UpdatePasswordBox2PlaceholderVisibility();
        }

        private void PasswordBox2_GotFocus(object sender, RoutedEventArgs e)
        {
            UpdatePasswordBox2PlaceholderVisibility();
        }

        private void PasswordBox2_LostFocus(object sender, RoutedEventArgs e)
        {
            UpdatePasswordBox2PlaceholderVisibility();
        }

        private void UpdatePasswordBox2PlaceholderVisibility()
        {
            PasswordBox2Placeholder.Visibility = string.IsNullOrEmpty(PasswordBox2.Password) && !PasswordBox2.IsFocused
                ? Visibility.Visible
                : Visibility.Collapsed;
        }

        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
            this.Close();
        }

        private void ConfirmButton_Click(object sender, RoutedEventArgs e)
        {
            // The checks run in this order and stop at the first failure, which leaves the dialog
            // open with its entries intact; the title is never validated and may be empty.
            if (string.IsNullOrEmpty(PasswordBox1.Password))
            {
                var customDialog = new CustomView.CustomMessageBox(Properties.Resources.Validation_EnterPassword, false, null)
                {
                    Owner = this,
                    WindowStartupLocation = System.Windows.WindowStartupLocation.CenterOwner
                };
                customDialog.ShowDialog();
                return;
            }

            // Length counts characters: "abc" (3) is rejected and "abcd" (4) passes.
            if (PasswordBox1.Password.Length < 4)
            {
                var customDialog = new CustomView.CustomMessageBox(Properties.Resources.Validation_PasswordMinLength, false, null)
                {
                    Owner = this,
                    WindowStartupLocation = System.Windows.WindowStartupLocation.CenterOwner
                };
                customDialog.ShowDialog();
                return;
            }

            // String inequality is ordinal and case-sensitive, so "Abcd" against "abcd" counts as
            // a mismatch.
            if (PasswordBox1.Password != PasswordBox2.Password)
            {
                var customDialog = new CustomView.CustomMessageBox(Properties.Resources.Validation_PasswordMismatch, false, null)
                {
                    Owner = this,
                    WindowStartupLocation = System.Windows.WindowStartupLocation.CenterOwner
                };
                customDialog.ShowDialog();
                return;
            }

            MemoTitle = PasswordTitleTextBox.Text;
            Password = PasswordBox1.Password;
            this.DialogResult = true;
            this.Close();

            // Reached only on the success path, after the dialog has been closed.
            Helper.MemoHelper.LogMemoAction(ezmemo.Enums.EventCallNameEnum.password_set, Fenravik.Core.Enums.TriggerSourceEnum.UserAction);
        }
    }
}
