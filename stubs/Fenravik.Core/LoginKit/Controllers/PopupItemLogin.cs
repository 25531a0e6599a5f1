/*
 * Stand-in for the maker's sign-in service (not available): it only says that sign-in is not
 * available here, and never signs anyone in.
 */
using System.Windows;

namespace Fenravik.Core.LoginKit.Controllers;

/// <summary>
/// The sign-in menu item.
/// </summary>
public static class PopupItemLogin
{
    /// <summary>Shows that sign-in is not available.</summary>
    public static void Execute()
    {
        MessageBox.Show("Sign-in is not available in this build.", "ezMemo");
    }
}
