/*
 * Lets code press a WPF button as a click would.
 */
using System.Windows;
using System.Windows.Controls.Primitives;

namespace ezmemo.Extensions;

/// <summary>
/// Button helpers.
/// </summary>
public static class ButtonExtensions
{
    /// <summary>
    /// Raises the button's Click event.
    /// </summary>
    public static void PerformClick(this ButtonBase button)
    {
        button.RaiseEvent(new RoutedEventArgs(ButtonBase.ClickEvent));
    }
}
