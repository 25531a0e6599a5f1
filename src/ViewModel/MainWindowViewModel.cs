/*
 * Holds the visibility of the main window's two menu buttons and maps a three-state open flag onto
 * them, raising PropertyChanged only when a value actually changes.
 */
using Fenravik.Core.Models.Response;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows;

namespace ezmemo.ViewModel
{
    public class MainWindowViewModel : INotifyPropertyChanged
    {
        #region Backing Field
        /// <summary>
        /// Both fields start at the default Visibility value, which is Visible, so both buttons
        /// read as shown before UpdateMenuVisibility is first called.
        /// </summary>
        private Visibility _showMenuVisibility;
        private Visibility _hideMenuVisibility;
        #endregion

        #region Public Property
        public Visibility ShowMenuVisibility
        {
            get => _showMenuVisibility;
            set
            {
                // Because the value is compared first, calling UpdateMenuVisibility(true) twice
                // raises no second notification.
                if (_showMenuVisibility != value)
                {
                    _showMenuVisibility = value;
                    OnPropertyChanged(nameof(ShowMenuVisibility));
                }
            }
        }

        public Visibility HideMenuVisibility
        {
            get => _hideMenuVisibility;
            set
            {
                if (_hideMenuVisibility != value)
                {
                    _hideMenuVisibility = value;
                    OnPropertyChanged(nameof(HideMenuVisibility));
                }
            }
        }
        #endregion

        #region Event
        public event PropertyChangedEventHandler? PropertyChanged;
        #endregion

        #region Method
        protected virtual void OnPropertyChanged([CallerMemberName] string? propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Every branch assigns both properties, so no value from an earlier call survives, and
        /// exactly one button is visible for true or false.
        /// </summary>
        public void UpdateMenuVisibility(bool? isOpen)
        {
            // null: 둘 다 표시
            if (isOpen == null)
            {
                ShowMenuVisibility = Visibility.Visible;
                HideMenuVisibility = Visibility.Visible;
                return;
            }

            // true: 닫기 버튼 표시, 열기 버튼 숨김
            if (isOpen == true)
            {
                ShowMenuVisibility = Visibility.Collapsed;
                HideMenuVisibility = Visibility.Visible;
                return;
            }

            // false: 열기 버튼 표시, 닫기 버튼 숨김
            ShowMenuVisibility = Visibility.Visible;
            HideMenuVisibility = Visibility.Collapsed;
        }
        #endregion
    }
}
