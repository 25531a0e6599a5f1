/*
 * Radio button that unchecks itself when it is clicked while already checked, instead of staying
 * selected.
 */
using System.Windows.Controls;

namespace ezmemo.CustomView;

public class ToggleableRadioButton : RadioButton
{
    bool _allowUncheck;
    protected override void OnClick()
    {
        // Setting IsChecked directly bypasses base OnClick, which would only keep the button
        // checked.
        if (IsChecked == true)
        {
            _allowUncheck = true;
            IsChecked = false;
        }
        else
            base.OnClick();
    }

    protected override void OnToggle()
    {
        if (_allowUncheck)
        {
            _allowUncheck = false;
            base.OnToggle();
        }
        else
            base.OnToggle();
    }
}
