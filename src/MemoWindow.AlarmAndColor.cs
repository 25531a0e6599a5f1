/*
 * Runs the memo window's alarm popup and color theme. A "HH:mm" time box with up and down buttons
 * steps and wraps hours and minutes, and a calendar popup picks a date range that is written into
 * PeriodStartDateTextBox as "yyyy-MM-dd ~ yyyy-MM-dd". SaveAlarmSetting later splits that text
 * back into dates, stores the alarm on Memo, computes its trigger through MemoAlarmService and
 * persists it. UpdateAlarmDisplay then rebuilds every alarm control from Memo, and DismissAlarm
 * and AlarmButton_Click depend on that rebuild. The color handlers paint the bars and body from
 * one chosen color and pick white or black text and icons by luminance. Three popups can be
 * dragged with the mouse.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using System.Windows.Xps;
using System.Xml.Linq;
using System.Xml.Schema;
using Color = System.Windows.Media.Color;
using ColorConverter = System.Windows.Media.ColorConverter;
using Grid = System.Windows.Controls.Grid;
using MessageBox = System.Windows.MessageBox;
using MouseEventArgs = System.Windows.Input.MouseEventArgs;
using TextBox = System.Windows.Controls.TextBox;
using Binding = System.Windows.Data.Binding;
using CheckBox = System.Windows.Controls.CheckBox;
using System.Windows.Controls.Primitives;
using ezmemo.CustomView;
using ezmemo.Service;
using ezmemo.Common;
using ezmemo.Helper;
using ezmemo.Enums;
using System.Windows.Controls.Ribbon;
using System.Windows.Media.Animation;
using Window = System.Windows.Window;
using System.Net.Cache;
using Fenravik.Core.LoginKit;
using System.Text.Json;
using System.Windows.Data;
using ezmemo.Properties;
using Component = System.ComponentModel.Component;

namespace ezmemo
{
    /// <summary>
    /// MemoWindow.xaml에 대한 상호 작용 논리
    /// </summary>
    public partial class MemoWindow : Window
    {
        /// <summary>
        /// Any text that is not five characters long with a colon is reset to "00:00". For example,
        /// "12:3" is reset, while "ab:cd" has the right shape and stays until LostFocus validates
        /// it.
        /// </summary>
        private void TimeSelectorTextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            TextBox textBox = sender as TextBox;

            // "00:00" 형식으로만 텍스트가 변경되도록 제한
            if (textBox.Text.Length != 5 || !textBox.Text.Contains(":"))
            {
                if (textBox.Text != "00:00") // "초기화"가 아닌 경우에만
                {
                    // Setting Text here raises TextChanged again. On that second pass "00:00" has
                    // the accepted shape, so the reset does not repeat.
                    textBox.Text = "00:00"; // 형식에 맞지 않으면 기본값으로 설정
                    textBox.CaretIndex = 0;  // 키보드 입력 시에만 커서 위치 조정
                }
            }
            // Runs after every change, including the reset above. It only logs TimeSelectorValue.
            OnTimeSelectorValueChanged();
        }

        /// <summary>
        /// Selecting the whole default value means the next keystroke replaces "00:00" instead of
        /// being inserted into it.
        /// </summary>
        private void TimeSelectorTextBox_GotFocus(object sender, RoutedEventArgs e)
        {
            // "분"을 편집하려면 포커스가 TextBox에 있을 때, 직접 입력 위치로 포커스 이동
            TextBox textBox = sender as TextBox;

            // "00:00" 형식을 유지하기 위해 포커스가 들어왔을 때만 SelectAll 호출
            if (textBox.Text == "00:00")
            {
                textBox.SelectAll(); // 모든 내용을 선택하여 방향키 이동을 방지하고 입력이 시작될 때만 자동으로 이동
            }
        }

        /// <summary>
        /// Normalizes the box when focus leaves. A valid entry is rewritten as zero-padded "HH:mm",
        /// and any text that fails TryParseTimeSelectorTime, such as "25:00" or "ab:cd", becomes
        /// "00:00".
        /// </summary>
        private void TimeSelectorTextBox_LostFocus(object sender, RoutedEventArgs e)
        {
            // 포커스가 TextBox에서 벗어났을 때, 입력된 시간 형식을 검증
            if (TryParseTimeSelectorTime(TimeSelectorTextBox.Text, out TimeOnly result))
            {
                // 시간이 유효하면 "HH:mm" 형식으로 변환
                TimeSelectorTextBox.Text = result.ToString("HH:mm");
            }
            else
            {
                // 시간이 잘못 입력된 경우 기본값 "00:00"으로 설정
                TimeSelectorTextBox.Text = "00:00";
            }
        }

        #region TimeSelector

        // 시, 분 값 증가 버튼 클릭 시
        private void TimeSelectorUpButton_Click(object sender, RoutedEventArgs e)
        {
            // The caret position at click time decides whether the hour or the minute is stepped.
            AdjustTimeSelectorTime(+1); // 시간 증가
        }

        // 시, 분 값 감소 버튼 클릭 시
        private void TimeSelectorDownButton_Click(object sender, RoutedEventArgs e)
        {
            // Same as the up button but steps by -1, with the same wrap-around rules.
            AdjustTimeSelectorTime(-1); // 시간 감소
        }
        // 시간을 증감하는 함수 (direction: +1 or -1)
        private void AdjustTimeSelectorTime(int direction)
        {
            // 현재 입력된 시간을 파싱, 기본값은 00:00
            if (!TryParseTimeSelectorTime(TimeSelectorTextBox.Text, out TimeOnly currentTime))
            {
                // Unparsable text is treated as 00:00, so a down step in the hour field gives
                // 23:00. The result is written back as "HH:mm", which raises TextChanged, and the
                // caret is then restored so repeated clicks keep adjusting the same field.
                currentTime = new TimeOnly(0, 0); // 기본값 00:00 설정
            }

            // 현재 커서 위치를 가져옴
            int cursorPosition = TimeSelectorTextBox.CaretIndex;

            // "시" 부분에 커서가 있는 경우에도 시간 증감 가능 (0 ~ 23 순환)
            if (cursorPosition <= 2) // "00:00"에서 "시" 부분은 인덱스 0~2
            {
                // Caret indexes 0 to 2 count as the hour, so a caret just before the colon still
                // steps hours. Hours wrap on their own and the minute is kept: 23:45 plus one hour
                // gives 00:45.
                int newHour = currentTime.Hour + direction;
                if (newHour < 0)
                {
                    newHour = 23; // 0에서 감소 시 23으로 순환
                }
                else if (newHour > 23)
                {
                    newHour = 0; // 23에서 증가 시 0으로 순환
                }

                // 시간만 변경하고 분은 현재 값 유지
                currentTime = new TimeOnly(newHour, currentTime.Minute);
            }
            else // "분" 부분에 커서가 있는 경우 분 증감 (0 ~ 59 순환)
            {
                // Minutes wrap with a carry into the hour. For example, 00:00 minus one minute
                // gives 23:59, and 23:59 plus one minute gives 00:00.
                int newMinute = currentTime.Minute + direction;
                int newHour = currentTime.Hour;  // 시간을 조정할 변수

                // 분이 0에서 감소할 때
                if (newMinute < 0)
                {
                    newMinute = 59; // 분이 59로 순환
                    newHour = newHour - 1; // 시간 감소

                    // 시간이 0에서 감소하는 경우 23으로 순환
                    if (newHour < 0)
                    {
                        newHour = 23;
                    }
                }
                else if (newMinute > 59)
                {
                    newMinute = 0; // 분이 0으로 순환
                    newHour = newHour + 1; // 시간 증가

                    // 시간이 23에서 증가하는 경우 0으로 순환
                    if (newHour > 23)
                    {
                        newHour = 0;
                    }
                }

                // 새로 계산된 시와 분으로 업데이트
                currentTime = new TimeOnly(newHour, newMinute);
            }


            // 계산된 시간을 TextBox에 업데이트
            TimeSelectorTextBox.Text = currentTime.ToString("HH:mm");

            // 커서 위치 유지 (증감 후에도 커서 위치 그대로 유지)
            TimeSelectorTextBox.CaretIndex = Math.Min(cursorPosition, TimeSelectorTextBox.Text.Length);
        }
        /// <summary>
        /// Has no effect beyond a console line, and only when TimeSelectorValue holds a value.
        /// </summary>
        private void OnTimeSelectorValueChanged()
        {
            if (TimeSelectorValue != null)
            {
                Console.WriteLine($"TimeSelector 값 변경됨: {TimeSelectorValue.Value:HH:mm}");
            }
        }
        // 입력된 TextBox 값에서 TimeOnly 값을 추출하는 함수
        private bool TryParseTimeSelectorTime(string timeString, out TimeOnly time)
        {
            // The out parameter is set first, so every false return also yields 00:00.
            time = new TimeOnly(0, 0); // 기본값 00:00 설정

            // 문자열이 비어있으면 false 반환
            if (string.IsNullOrEmpty(timeString))
            {
                return false;
            }

            // 시간 형식을 정규식으로 검증 (00:00 형식)
            var isValidFormat = Regex.IsMatch(timeString, @"^\d{2}:\d{2}$");

            // The pattern demands exactly two digits on each side of the colon, so "7:05" and
            // "07:5" fail. Since only digits can match, negative values cannot reach the range
            // check.
            if (isValidFormat)
            {
                string[] times = timeString.Split(':');
                if (times.Length == 2)
                {
                    // Only upper bounds are checked. "23:59" parses, while "24:00" and "12:60"
                    // return false.
                    if (int.TryParse(times[0], out int hour) && int.TryParse(times[1], out int minute))
                    {
                        // 시와 분 범위 검증
                        if (hour <= 23 && minute <= 59)
                        {
                            time = new TimeOnly(hour, minute);
                            return true; // 정상적으로 파싱됨
                        }
                    }
                }
            }

            return false; // 파싱에 실패하면 false 반환
        }
        #endregion

        #region Alarm
        /// <summary>
        /// Refreshes the range label from the calendar's current start and end dates before showing
        /// the popup.
        /// </summary>
        private void CalendarButton_Click(object sender, RoutedEventArgs e)
        {           
            // 달력 팝업 초기화 및 열기
            CustomCalendar_OnRangeSelected(CustomCalendar.StartDate, CustomCalendar.EndDate);
            CalendarPopup.IsOpen = true;

        }



        /// <summary>
        /// The array order matches the DayOfWeek enum, where Sunday is 0, so callers index it with
        /// (int)date.DayOfWeek.
        /// </summary>
        private static string[] GetLocalizedDayOfWeek()
        {
            return new[]
            {
               Properties.Resources.DayOfWeek_Sun,
               Properties.Resources.DayOfWeek_Mon,
               Properties.Resources.DayOfWeek_Tue,
               Properties.Resources.DayOfWeek_Wed,
               Properties.Resources.DayOfWeek_Thu,
               Properties.Resources.DayOfWeek_Fri,
               Properties.Resources.DayOfWeek_Sat
            };
        }

        /// <summary>
        /// Builds a label like "MM.dd Day ~ MM.dd Day" for the calendar selection.
        /// </summary>
        private void CustomCalendar_OnRangeSelected(DateTime? start, DateTime? end)
        {
            SelectedRangeText.Text = "";

            if (SelectedRangeText == null)
                return;

            // A missing end falls back to the start and a missing start falls back to the end. If
            // both are null, today is used for both sides.
            var startDate = start ?? end ?? DateTime.Today;
            var endDate = end ?? start ?? DateTime.Today;

            // A range picked backwards is swapped, so the label always reads from the earlier date
            // to the later one.
            if (endDate < startDate)
                (startDate, endDate) = (endDate, startDate);

            var dayOfWeek = GetLocalizedDayOfWeek();
            SelectedRangeText.Text = $"{startDate:MM.dd} {dayOfWeek[(int)startDate.DayOfWeek]} ~ {endDate:MM.dd} {dayOfWeek[(int)endDate.DayOfWeek]}";
        }



        /// <summary>
        /// Closes only the calendar popup, leaving the period text unchanged. It also clears
        /// StaysOpen on the alarm popup.
        /// </summary>
        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            // 달력 팝업 닫기
            AlarmPopup.StaysOpen = false;
            CalendarPopup.IsOpen = false;

        }

        /// <summary>
        /// Writes the chosen range in the "yyyy-MM-dd ~ yyyy-MM-dd" form that SaveAlarmSetting
        /// splits on '~'.
        /// </summary>
        private void ConfirmButton_Click(object sender, RoutedEventArgs e)
        {
            // 선택한 기간 텍스트 박스에 표시

            if (CustomCalendar.StartDate != null || CustomCalendar.EndDate != null)
            {
                // The outer check guarantees at least one date, so the MinValue fallback is not
                // reached here. A one-sided selection becomes a one-day range.
                var startDate = CustomCalendar.StartDate ?? CustomCalendar.EndDate ?? DateTime.MinValue;
                var endDate = CustomCalendar.EndDate ?? CustomCalendar.StartDate ?? DateTime.MinValue;

                PeriodStartDateTextBox.Text = $"{startDate:yyyy-MM-dd} ~ {endDate:yyyy-MM-dd}";

                // 달력 팝업 닫기
                CalendarPopup.IsOpen = false;
            }
            else
            {
                // With no date selected, the calendar stays open so the user can pick one.
                MessageBox.Show(Properties.Resources.Alarm_SelectDateRange, Properties.Resources.Common_Notice, MessageBoxButton.OK, MessageBoxImage.Information);
            }
            // Runs in both branches, so the alarm popup's StaysOpen is cleared whether or not a
            // range was accepted.
            AlarmPopup.StaysOpen = false;
        }

        // 기간 라디오버튼 이벤트 핸들러
        private void PeriodRadioButton_Unchecked(object sender, RoutedEventArgs e)
        {
            // The range box and the calendar button are usable only while the period option is
            // selected.
            PeriodStartDateTextBox.IsEnabled = false; // 기간 텍스트박스 비활성화
            PeriodStartDateTextBox.IsHitTestVisible = false; // 이벤트 차단
            calendarPopBtn.IsEnabled = false;
        }

        /// <summary>
        /// Re-enables the range box and calendar button when period mode is chosen again.
        /// </summary>
        private void PeriodRadioButton_Checked(object sender, RoutedEventArgs e)
        {
            PeriodStartDateTextBox.IsEnabled = true; // 기간 텍스트박스 활성화
            PeriodStartDateTextBox.IsHitTestVisible = true; // 이벤트 허용
            calendarPopBtn.IsEnabled = true;
        }

        // === 팝업 드래그 기능 구현 ===
        private void CalendarPopup_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Records the pointer position in window coordinates and the popup offset at press
            // time. Each move then sets an absolute offset from these two values. Capturing the
            // mouse keeps move events arriving after the pointer leaves the border.
            _isDraggingCalendarPopup = true;
            _calendarPopupDragStart = e.GetPosition(this);
            _calendarPopupOriginOffset = new System.Windows.Point(CalendarPopup.HorizontalOffset, CalendarPopup.VerticalOffset);
            (sender as Border).CaptureMouse();
        }

        private void CalendarPopup_MouseMove(object sender, MouseEventArgs e)
        {
            // Moves outside a press-and-drag are ignored.
            if (!_isDraggingCalendarPopup) return;
            System.Windows.Point currentPosition = e.GetPosition(this);
            double dx = currentPosition.X - _calendarPopupDragStart.X;
            double dy = currentPosition.Y - _calendarPopupDragStart.Y;
            // The offset is the origin plus the total pointer travel. For example, an origin of
            // (10,20) with the pointer moving from (100,100) to (130,90) gives an offset of
            // (40,10).
            CalendarPopup.HorizontalOffset = _calendarPopupOriginOffset.X + dx;
            CalendarPopup.VerticalOffset = _calendarPopupOriginOffset.Y + dy;
        }

        private void CalendarPopup_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // Ends the drag. Later moves are ignored until the next press.
            _isDraggingCalendarPopup = false;
            (sender as Border).ReleaseMouseCapture();
        }
        /// <summary>
        /// Presets the time to one hour from now; TimeOnly.AddHours wraps, so 23:30 becomes 00:30.
        /// It also resets the popup position and checks the toggle before refreshing. For a memo
        /// that already has an alarm, UpdateAlarmDisplay replaces the preset with the saved time.
        /// </summary>
        private void AlarmButton_Click(object sender, RoutedEventArgs e)
        {
            TimeSelectorValue = TimeOnly.FromDateTime(DateTime.Now).AddHours(1);
            AlarmPopup.HorizontalOffset = 0;
            AlarmPopup.VerticalOffset = -10;
            AlarmToggle.IsChecked = true;
            UpdateAlarmDisplay();

            //알람 팝업 열기
            AlarmPopup.IsOpen = true;
            // With no saved alarm, UpdateAlarmDisplay has just disabled the choices. This turns
            // them back on with Once selected, so a new alarm can be set.
            if (Memo.AlarmTime == null) EnableAlarmControls();
        }

        /// <summary>
        /// An unchecked toggle means the alarm is removed permanently. Otherwise the repeat type,
        /// optional date range and time are stored on Memo, then the trigger is computed and the
        /// memo is saved.
        /// </summary>
        private void SaveAlarmSetting(object sender, RoutedEventArgs e)
        {
            if (AlarmToggle.IsChecked != true)
            {

                // DismissAlarm(true) removes the memo from MemoAlarmService and records the unset
                // event before the popup closes.
                DismissAlarm(true);
                UpdateAlarmDisplay();
                AlarmPopup.IsOpen = false;
                return;
            }

            // The radios are checked in order Once, Daily, Period. If none is checked,
            // Memo.AlarmRepeatType keeps its previous value.
            if (OnceRadioButton.IsChecked == true)
            {
                Memo.AlarmRepeatType = AlarmTypeEnum.Once;
            }
            else if (DailyRadioButton.IsChecked == true)
            {
                Memo.AlarmRepeatType = AlarmTypeEnum.Daily;
            }
            else if (PeriodRadioButton.IsChecked == true)
            {
                Memo.AlarmRepeatType = AlarmTypeEnum.Period;

                // Expects the "yyyy-MM-dd ~ yyyy-MM-dd" text written by ConfirmButton_Click or
                // UpdateAlarmDisplay. Text without '~' is taken as a single day used for both
                // ends.
                string dateRange = PeriodStartDateTextBox.Text;
                if (!string.IsNullOrWhiteSpace(dateRange))
                {
                    // 날짜 범위 파싱 (예: "2025-05-02 ~ 2025-05-20")
                    string startDateStr = string.Empty;
                    string endDateStr = string.Empty;

                    if (dateRange.Contains("~"))
                    {
                        // Only the first two pieces are used, so text with more than one '~'
                        // ignores everything after the second piece.
                        var dates = dateRange.Split('~');
                        startDateStr = dates[0].Trim();
                        endDateStr = dates[1].Trim();
                    }
                    else
                    {
                        // 단일 날짜인 경우 시작/종료 모두 동일하게
                        startDateStr = endDateStr = dateRange.Trim();
                    }

                    // Both sides must parse as dates, or nothing is saved. The order of the two
                    // dates is not checked here.
                    if (DateOnly.TryParse(startDateStr, out var startDate) &&
                        DateOnly.TryParse(endDateStr, out var endDate))
                    {
                        Memo.AlarmStartDate = startDate;
                        Memo.AlarmEndDate = endDate;
                    }
                    else
                    {
                        MessageBox.Show(
                            Properties.Resources.Msg_InvalidDateFormat,
                            Properties.Resources.Common_Error,
                            MessageBoxButton.OK,
                            MessageBoxImage.Error
                        );
                        // Returns with the popup open so the user can correct the range. Memo is
                        // not saved on this path.
                        return;
                    }
                }
                else
                {
                    // Blank range text in period mode is rejected the same way, without saving.
                    MessageBox.Show(Properties.Resources.Msg_InvalidDateRange, Properties.Resources.Common_Error, MessageBoxButton.OK, MessageBoxImage.Warning);

                    return;
                }
            }

            // 알람 시간 저장
            Memo.AlarmTime = TimeSelectorValue.Value;
            // Runs after AlarmTime, the repeat type and any period dates are set, because the
            // trigger date is computed from those fields on Memo.
            MemoAlarmService.SetAlarmTriggerDate(Memo);

            // Persists the memo only after its trigger date has been computed.
            MemoHelper.UpdateMemo(Memo);
            // Maps the repeat type to SubTypeEnum by name, ignoring case. A name with no matching
            // member sends null to the tracker.
            var alarmType = Enum.TryParse<SubTypeEnum>(
                Memo.AlarmRepeatType.ToString(),
                ignoreCase: true,
                out var subType
            ) ? subType : (SubTypeEnum?)null;

            // Records that an alarm was set, along with the mapped repeat type.
            _eventTracker.Track(EventCallNameEnum.alarm_set, alarmType);

            // Refreshes the info panel, the alarm dot and the radios from the values just saved.
            UpdateAlarmDisplay();

            // The popup closes only after a successful save; every error path above returns
            // earlier with it still open.
            AlarmPopup.IsOpen = false;
        }

        /// <summary>
        /// Rebuilds all alarm controls from Memo. The range text is first reset to today, and only
        /// a saved Period alarm overwrites it. With an alarm, the controls are enabled and match
        /// the saved type; without one, they return to defaults and are disabled.
        /// </summary>
        public void UpdateAlarmDisplay()
        {
            var nowDateTime = DateTime.Now;
            PeriodStartDateTextBox.Text = $"{nowDateTime.Date:yyyy-MM-dd} ~ {nowDateTime.Date:yyyy-MM-dd}";
            if (Memo.AlarmTime != null)
            {
                OnceRadioButton.IsEnabled = true;
                DailyRadioButton.IsEnabled = true;
                PeriodRadioButton.IsEnabled = true;
                Alarmtimeradio.IsEnabled = true;
                TimeSelectorTextBox.IsEnabled = true;
                TimeSelectorTextBox.IsHitTestVisible = true;
                TimeSelectorTextBox.Focusable = true;
                TimeSelectorUpButton.IsEnabled = true;

                TimeSelectorDownButton.IsEnabled = true;

                // Each case sets all three radios explicitly, so the display never depends on what
                // the user left checked.
                switch (Memo.AlarmRepeatType)
                {
                    case AlarmTypeEnum.Once:
                        OnceRadioButton.IsChecked = true;
                        DailyRadioButton.IsChecked = false;
                        PeriodRadioButton.IsChecked = false;
                        // A one-time alarm shows Memo's own AlarmAtDisplay text.
                        AlarmInfoText.Text = $"{Memo.AlarmAtDisplay}";
                        break;
                    case AlarmTypeEnum.Daily:
                        OnceRadioButton.IsChecked = false;
                        DailyRadioButton.IsChecked = true;
                        PeriodRadioButton.IsChecked = false;
                        // A daily alarm shows only the time, inserted into a localized format
                        // string as "HH:mm".
                        AlarmInfoText.Text = string.Format(Properties.Resources.Alarm_Daily, Memo.AlarmTime.Value.ToString("HH:mm"));
                        break;
                    case AlarmTypeEnum.Period:
                        OnceRadioButton.IsChecked = false;
                        DailyRadioButton.IsChecked = false;
                        PeriodRadioButton.IsChecked = true;
                        // Replaces the today default with the saved range, keeping the text in the
                        // form SaveAlarmSetting parses.
                        PeriodStartDateTextBox.Text = $"{Memo.AlarmStartDate?.ToString("yyyy-MM-dd")} ~ {Memo.AlarmEndDate?.ToString("yyyy-MM-dd")}";
                        // The info line joins the range and the time, ending in "yyyy-MM-dd
                        // HH:mm".
                        AlarmInfoText.Text = $"{Memo.AlarmStartDate?.ToString("yyyy-MM-dd")} ~ {Memo.AlarmEndDate?.ToString("yyyy-MM-dd ")}{Memo.AlarmTime?.ToString("HH:mm")}";
                        // Uses .Value on both dates. SaveAlarmSetting sets both before saving a
                        // Period alarm.
                        CustomCalendar.StartDate = Memo.AlarmStartDate.Value.ToDateTime(TimeOnly.MinValue);
                        CustomCalendar.EndDate = Memo.AlarmEndDate.Value.ToDateTime(TimeOnly.MinValue);
                        break;
                }
                // The selector shows the saved time, replacing any one-hour-ahead preset.
                TimeSelectorValue = Memo.AlarmTime.Value;
                AlarmInfoPanel.Visibility = Visibility.Visible;
                AlarmDot.Visibility = Visibility.Visible;
                // Keeps the toggle consistent with a saved alarm.
                AlarmToggle.IsChecked = true;
            }
            else
            {
                // With no alarm, the selector offers one hour from now. The radios and step
                // buttons are disabled below, and Once is checked.
                TimeSelectorValue = TimeOnly.FromDateTime(nowDateTime.AddHours(1));
                AlarmInfoPanel.Visibility = Visibility.Collapsed;
                AlarmDot.Visibility = Visibility.Collapsed;
                TimeSelectorUpButton.IsEnabled = false;

                TimeSelectorDownButton.IsEnabled = false;

                Alarmtimeradio.IsEnabled = false;
                OnceRadioButton.IsEnabled = false;
                DailyRadioButton.IsEnabled = false;
                DailyRadioButton.IsChecked = false;
                PeriodRadioButton.IsEnabled = false;
                PeriodRadioButton.IsChecked = false;
                OnceRadioButton.IsChecked = true;

                PeriodStartDateTextBox.Text = $"{nowDateTime.Date:yyyy-MM-dd} ~ {nowDateTime.Date:yyyy-MM-dd}";
                // The calendar is reset to a one-day range on today, matching the range text
                // above.
                CustomCalendar.StartDate = CustomCalendar.EndDate = DateTime.Today;
                AlarmInfoText.Text = "";
            }
        }


        /// <summary>
        /// Closes the alarm, calendar, color and password popups and unchecks the toggle, without
        /// touching Memo. A saved alarm stays in place.
        /// </summary>
        private void CancelAlarmSetting(object sender, RoutedEventArgs e)
        {
            AlarmToggle.IsChecked = false;
            AlarmPopup.IsOpen = false;
            CalendarPopup.IsOpen = false;
            ColorPopup.IsOpen = false;
            PasswordPopup.IsOpen = false;

        }

        /// <summary>
        /// Clicking the alarm summary asks for confirmation. Only a true dialog result removes the
        /// alarm permanently.
        /// </summary>
        private void AlarmInfoPanel_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            var customMsgbox = new CustomMessageBox(Properties.Resources.Alarm_ConfirmTurnOff, true, null)
            {
                Owner = this,
                WindowStartupLocation = WindowStartupLocation.CenterOwner
            };

            if (customMsgbox.ShowDialog() == true)
            {
                DismissAlarm(true);
            }
        }

        /// <summary>
        /// A permanent dismissal removes the memo from MemoAlarmService and records the unset
        /// event. Otherwise the alarm is kept, and today is saved as LastTriggeredDate. Both paths
        /// stop the perimeter effect, refresh the display and clear IsProcessingAlarms.
        /// </summary>
        private void DismissAlarm(bool isPermanent)
        {
            if (isPermanent)
            {
                // memoWindow 리스트에서 이 메모 더이상 알람 체크할 필요 없게 되었으므로 리스트에서 제거
                MemoAlarmService.Instance.RemoveAlarm(Memo);
                // Records the unset event only for permanent removal, not for dismissing a single
                // occurrence.
                _eventTracker.Track(EventCallNameEnum.alarm_unset);
            }
            else
            {
                // Saves today as LastTriggeredDate and keeps the alarm itself.
                Memo.LastTriggeredDate = DateOnly.FromDateTime(DateTime.Now);
                MemoHelper.UpdateMemo(Memo);
            }

            // 경계선 색상 기본값으로 변경
            StopPerimeterRepeat();

            UpdateAlarmDisplay();
            // Cleared last, after the display has been refreshed.
            IsProcessingAlarms = false;
        }


        /// <summary>
        /// Window-level move and release handlers are attached only for the length of a drag and
        /// removed on release, so they do not pile up across drags.
        /// </summary>
        private void AlarmPopup_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Presses while the popup is closed do not start a drag.
            if (!AlarmPopup.IsOpen) return;
            _alarmPopupDragStartPoint = e.GetPosition(this);
            // Captures the mouse so move and release events still reach the window when the
            // pointer leaves the popup.
            Mouse.Capture(sender as UIElement);

            // 드래그 중 이동과 종료 이벤트 핸들러 등록
            this.MouseMove += AlarmPopup_MouseMove;
            this.MouseLeftButtonUp += AlarmPopup_MouseLeftButtonUp;
        }

        private void AlarmPopup_MouseMove(object sender, MouseEventArgs e)
        {
            // Moves with the left button released are ignored.
            if (e.LeftButton == MouseButtonState.Pressed && AlarmPopup.IsOpen)
            {
                System.Windows.Point currentPos = e.GetPosition(this);

                double deltaX = currentPos.X - _alarmPopupDragStartPoint.X;
                double deltaY = currentPos.Y - _alarmPopupDragStartPoint.Y;

                // Offsets grow by the distance moved since the last event. For example, 5 pixels
                // right adds 5 to HorizontalOffset.
                AlarmPopup.HorizontalOffset += deltaX;
                AlarmPopup.VerticalOffset += deltaY;

                // Advancing the start point makes the next delta count only from here, not from
                // the original press.
                _alarmPopupDragStartPoint = currentPos;
            }
        }

        private void AlarmPopup_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // Releases the capture before detaching the drag handlers.
            Mouse.Capture(null);

            // 드래그 종료 후 핸들러 제거
            this.MouseMove -= AlarmPopup_MouseMove;
            // Detaching here limits the handlers to a single drag.
            this.MouseLeftButtonUp -= AlarmPopup_MouseLeftButtonUp;
        }



        /// <summary>
        /// With a saved alarm, the controls are rebuilt from Memo. Otherwise they are enabled with
        /// Once preselected for a new alarm.
        /// </summary>
        private void AlarmToggle_Checked(object sender, RoutedEventArgs e)
        {
            if (AlarmToggle.IsChecked == true && Memo.AlarmTime != null)
            {
                UpdateAlarmDisplay();

            }
            else
            {
                EnableAlarmControls();
            }
        }
        /// <summary>
        /// Only disables the controls. Memo keeps its alarm until SaveAlarmSetting runs with the
        /// toggle off.
        /// </summary>
        private void AlarmToggle_UnChecked(object sender, RoutedEventArgs e)
        {
            OnceRadioButton.IsEnabled = false;
            DailyRadioButton.IsEnabled = false;
            PeriodRadioButton.IsEnabled = false;
            Alarmtimeradio.IsEnabled = false;
            TimeSelectorTextBox.IsEnabled = false;
            TimeSelectorTextBox.IsHitTestVisible = false;
            TimeSelectorTextBox.Focusable = false;
            TimeSelectorUpButton.IsEnabled = false;

            TimeSelectorDownButton.IsEnabled = false;
        }
        /// <summary>
        /// Enables every alarm control and also forces Once as the selected repeat type.
        /// </summary>
        private void EnableAlarmControls()
        {
            OnceRadioButton.IsEnabled = true;
            OnceRadioButton.IsChecked = true;
            DailyRadioButton.IsEnabled = true;
            PeriodRadioButton.IsEnabled = true;
            Alarmtimeradio.IsEnabled = true;
            TimeSelectorTextBox.IsEnabled = true;
            TimeSelectorTextBox.IsHitTestVisible = true;
            TimeSelectorTextBox.Focusable = true;
            TimeSelectorUpButton.IsEnabled = true;

            TimeSelectorDownButton.IsEnabled = true;
        }
        #endregion

        #region <Color>
        /// <summary>
        /// 선택된 색상 적용
        /// </summary>
        /// <param name="selectedColor"></param>
        private void ApplySelectedColor(Color selectedColor)
        {
            // 비밀번호 불일치 시 잠금 테마 재적용해야하므로 CurrnetMemo에 색상값 저장
            Memo.BackgroundColor = Utils.ColorToText(selectedColor);

            // TopBar배경 색상 = 선택된 색상
            TopBarContainer.Background = new SolidColorBrush(selectedColor);

            // 메모본문(MemoBody) / 하단바 배경색상 = 선택된 색상의 60% 밝기
            Color lighterColorFinal = LightenColor(selectedColor);
            // One lighter brush is shared by the body and the bottom bar. LightenColor moves each
            // channel 40% of the way to 255, so a red value of 100 becomes 100 + 155 × 0.4 = 162.
            SolidColorBrush lighterBrushFinal = new SolidColorBrush(lighterColorFinal);
            MemoBody.Background = lighterBrushFinal;
            BottomBarContainer.Background = lighterBrushFinal;

            // 색상 밝기에 따라 글씨 색상 결정
            System.Windows.Media.Brush textColor = GetLuminance(selectedColor) < 128 ? System.Windows.Media.Brushes.White : System.Windows.Media.Brushes.Black;

            // TopBar 요소 전경색
            BoldButton.Foreground = textColor;
            // The text color is white below a luminance of 128 and black otherwise. Pure red
            // (255,0,0) scores about 76 and gets white; yellow (255,255,0) scores about 226 and
            // gets black.
            ItalicButton.Foreground = textColor;
            UnderlineButton.Foreground = textColor;
            StrikeButton.Foreground = textColor;

            CheckBoxBtn.Foreground = textColor;
            BulletButton.Foreground = textColor;
            ImageButton.Foreground = textColor;

            SaveStatusText.Foreground = textColor;
            newMemobtn.Foreground = textColor;
            Morebtn.Foreground = textColor;
            AlarmButton.Foreground = textColor;
            Colorbtn.Foreground = textColor;
            Closebtn.Foreground = textColor;

            // 메모본문

            MemoContent.Foreground = textColor;

            // 하단바
            TitleBox.Foreground = textColor;
            LockTitle.Foreground = textColor;
            PinButton.Foreground = textColor;

            // 색상 밝기에 따라 이미지 색상 변경
            if (textColor == System.Windows.Media.Brushes.White)
            {
                // The icon set follows the text color chosen above, so the icons contrast with the
                // top bar the same way the text does.
                newMemobtnImage.Source = new BitmapImage(new Uri("pack://application:,,,/Assets/54.png"));
                AlarmbtnImage.Source = new BitmapImage(new Uri("pack://application:,,,/Assets/51.png"));
                MorebtnImage.Source = new BitmapImage(new Uri("pack://application:,,,/Assets/50.png"));
                ColorbtnImage.Source = new BitmapImage(new Uri("pack://application:,,,/Assets/52.png"));
                PinbtnImage.Source = new BitmapImage(new Uri("pack://application:,,,/Assets/53.png"));
                ClosebtnImage.Source = new BitmapImage(new Uri("pack://application:,,,/Assets/ico-close-3.png"));
            }
            else
            {
                newMemobtnImage.Source = new BitmapImage(new Uri("pack://application:,,,/Assets/btn-add-3.png"));
                AlarmbtnImage.Source = new BitmapImage(new Uri("pack://application:,,,/Assets/btn-alarm-3.png"));
                MorebtnImage.Source = new BitmapImage(new Uri("pack://application:,,,/Assets/btn-setting-2.png"));
                ColorbtnImage.Source = new BitmapImage(new Uri("pack://application:,,,/Assets/btn-color-3.png"));
                PinbtnImage.Source = new BitmapImage(new Uri("pack://application:,,,/Assets/btn-pin-3.png"));
                ClosebtnImage.Source = new BitmapImage(new Uri("pack://application:,,,/Assets/btn-close-3.png"));
            }

            // Saves the memo, including the BackgroundColor text stored on Memo at the start of
            // this method.
            AutoSave(); // 색상 변경 시 자동 저장



        }
        /// <summary>
        /// 색상 밝기를 조정 (60% 밝기)
        /// </summary>
        private Color LightenColor(Color color, double factor = 0.4)
        {
            // For factors from 0 to 1, each result stays within 0 to 255, and the cast truncates.
            // Black becomes (102,102,102). FromRgb returns an opaque color, so the input's alpha
            // is dropped.
            byte r = (byte)(color.R + (255 - color.R) * factor);
            byte g = (byte)(color.G + (255 - color.G) * factor);
            byte b = (byte)(color.B + (255 - color.B) * factor);
            return Color.FromRgb(r, g, b);
        }

        /// <summary>
        /// 색상의 명도 계산
        /// </summary>
        private double GetLuminance(Color color)
        {
            // Weighted sum of the channels, from 0 for black to 255 for white, with green weighted
            // the most.
            return (0.299 * color.R + 0.587 * color.G + 0.114 * color.B);
        }

        /// <summary>
        /// Adds a leading '#' when missing, so "FF8800" becomes "#FF8800". Any string the converter
        /// rejects leaves a transparent preview.
        /// </summary>
        private void HexChange_Event(object sender, TextChangedEventArgs e)
        {
            string hex = HexInput.Text.Trim();
            if (!hex.StartsWith("#")) hex = "#" + hex;
            try
            {
                var color = (Color)ColorConverter.ConvertFromString(hex);
                PreviewColor.Fill = new SolidColorBrush(color);
            }
            catch
            {
                // 잘못된 색상 코드일 경우 아무 동작도 하지 않음
                PreviewColor.Fill = System.Windows.Media.Brushes.Transparent; // 미리보기 색상도 초기화
            }
        }

        #endregion

        /// <summary>
        /// Follows the same drag pattern as the alarm popup. It ignores presses while the popup is
        /// closed, captures the mouse and attaches window-level handlers only for the drag.
        /// </summary>
        private void ColorPopup_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (!ColorPopup.IsOpen) return;
            _colorPopupDragStartPoint = e.GetPosition(this);
            Mouse.Capture(sender as UIElement);

            // 드래그 중 이동과 종료 이벤트 핸들러 등록
            this.MouseMove += ColorPopup_MouseMove;
            this.MouseLeftButtonUp += ColorPopup_MouseLeftButtonUp;
        }
    }

}
