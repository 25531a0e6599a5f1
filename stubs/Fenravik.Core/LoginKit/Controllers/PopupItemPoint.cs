/*
 * Stand-in for the maker's points service (not available): it only says that points are not
 * available here, and never grants any.
 */
using System.Windows;

namespace Fenravik.Core.LoginKit.Controllers;

/// <summary>
/// The points menu item.
/// </summary>
public static class PopupItemPoint
{
    /// <summary>Shows that points are not available.</summary>
    public static void Execute()
    {
        MessageBox.Show("Points are not available in this build.", "ezMemo");
    }
}
