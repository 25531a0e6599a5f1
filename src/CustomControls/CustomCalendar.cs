/*
 * A calendar that selects a range of days. StartDate and EndDate show and set the range; a
 * selection by the user updates them and raises OnRangeSelected.
 */
using System.Windows.Controls;

namespace ezmemo.CustomControls;

/// <summary>
/// A range-selecting calendar.
/// </summary>
public class CustomCalendar : Calendar
{
    private DateTime? _startDate;
    private DateTime? _endDate;
    private bool _isShowingRange;

    /// <summary>
    /// Raised with the first and last day when the user selects a range.
    /// </summary>
    public event Action<DateTime?, DateTime?>? OnRangeSelected;

    /// <summary>
    /// Makes the calendar select a range.
    /// </summary>
    public CustomCalendar()
    {
        SelectionMode = CalendarSelectionMode.SingleRange;
    }

    /// <summary>The first day of the range.</summary>
    public DateTime? StartDate
    {
        get => _startDate;
        set
        {
            _startDate = value;
            ShowRange();
        }
    }

    /// <summary>The last day of the range.</summary>
    public DateTime? EndDate
    {
        get => _endDate;
        set
        {
            _endDate = value;
            ShowRange();
        }
    }

    private void ShowRange()
    {
        _isShowingRange = true;
        SelectedDates.Clear();
        var first = _startDate ?? _endDate;
        var last = _endDate ?? _startDate;
        if (first is { } start && last is { } end)
        {
            SelectedDates.AddRange(start < end ? start : end, start < end ? end : start);
            DisplayDate = start;
        }
        _isShowingRange = false;
    }

    /// <summary>
    /// Takes the user's selection as the range.
    /// </summary>
    protected override void OnSelectedDatesChanged(SelectionChangedEventArgs e)
    {
        base.OnSelectedDatesChanged(e);
        if (_isShowingRange || SelectedDates.Count == 0)
            return;

        _startDate = SelectedDates.Min();
        _endDate = SelectedDates.Max();
        OnRangeSelected?.Invoke(_startDate, _endDate);
    }
}
