/*
 * The memo window's start and saving: its constructor, which shows a memo as stored, autosave,
 * size and place, the formatting button marks, and the handlers of the bars and popups.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Markup;
using System.Windows.Media;
using System.Windows.Threading;
using ezmemo.Common;
using ezmemo.Enums;
using ezmemo.Helper;
using ezmemo.Models;
using Fenravik.Core.Enums;
using StickerMemoApp.Data;

namespace ezmemo
{
    public partial class MemoWindow : Window
    {
        /// <summary>
        /// Builds the memo window from a stored memo and keeps the memo written back as the user
        /// works. Edits to the title or content restart a one-second timer whose tick saves them
        /// and shows a saved mark, which a 1.5-second timer restarts on each save. Drags and
        /// resizes write place and size to the memo at once. The remaining handlers open popups,
        /// start a new memo, route Ctrl+V to image pasting, and let a click acknowledge a ringing
        /// alarm. Counts of tracked events are logged when the window closes.
        /// </summary>
        private bool _isDraggingPasswordPopup;
        private Point _passwordPopupDragStart;
        private double _passwordPopupOffsetX;
        private double _passwordPopupOffsetY;
        private bool _isDraggingCalendarPopup;
        private Point _calendarPopupDragStart;
        private Point _calendarPopupOriginOffset;
        private Point _alarmPopupDragStartPoint;
        private DispatcherTimer? _perimeterTimer;
        private bool _perimeterPlaying;
        private DateTime _lastContentChangeLogTime;
        private DateTime _lastAutoSaveLogTime;
        private DispatcherTimer saveStatusTimer;

        /// <summary>
        /// True while this memo's alarm is ringing; a click on the memo acknowledges it.
        /// </summary>
        public bool IsProcessingAlarms { get; set; }

        /// <summary>
        /// Shows the memo as stored.
        /// </summary>
        public MemoWindow(MemoItem memo)
        {
            Memo = memo;
            _eventTracker = new MemoEventTracker();
            // Each save stops and restarts this timer, so the saved mark's 1.5 seconds count from
            // the latest save.
            saveStatusTimer = new DispatcherTimer { Interval = TimeSpan.FromSeconds(1.5) };
            saveStatusTimer.Tick += SaveStatusTimer_Tick;
            _autoSaveTimer = new DispatcherTimer { Interval = TimeSpan.FromSeconds(1) };
            _autoSaveTimer.Tick += (_, _) =>
            {
                // Returning before Stop leaves the timer running, so the save is retried each
                // second until the checkbox work ends.
                if (_isCheckboxProcessing) return;
                _autoSaveTimer.Stop();
                AutoSaveTimerWithLogging("AutoSaveTimer");
                AutoSave();
            };

            // Both timers are built before this point because setting TitleBox.Text below raises
            // TitleBox_TextChanged, which restarts _autoSaveTimer.
            InitializeComponent();
            CustomCalendar.OnRangeSelected += CustomCalendar_OnRangeSelected;
            AdvancedColorCanvas.ColorChanged += ColorCanvas_ColorChanged;
            // On close, the counts gathered by _eventTracker are flushed to the action log.
            Closed += (_, _) => LogTrackedEvents();

            // MemoWindow_SizeChanged saves only once IsLoaded is true, so these assignments do not
            // write the memo back while it is still being built.
            Left = memo.Left;
            Top = memo.Top;
            Width = memo.Width;
            Height = memo.Height;
            OpacitySlider.Value = memo.Opacity;
            Topmost = memo.IsPinned;
            MarkFormattingButton(PinButton, memo.IsPinned);
            TitleBox.Text = memo.Title;
            // Content holds a FlowDocument as XAML written by XamlWriter.Save in AutoSave; a null
            // or empty value keeps the document from the window's markup.
            if (!string.IsNullOrEmpty(memo.Content))
            {
                MemoContent.Document = (FlowDocument)XamlReader.Parse(memo.Content);
            }

            foreach (var (imageId, data) in MemoDatabase.GetMemoImages(memo.Id))
                _imageList.Add(MakeImagePreviewItem(imageId, data));
            UpdateImagePreview();

            // The cast needs a string that ColorConverter can parse, such as "#FFFFFF" or a colour
            // name.
            ApplySelectedColor((Color)ColorConverter.ConvertFromString(memo.BackgroundColor));

            // A locked memo still loads its content, but the overlay covers it and shows a title
            // made from the title and the plain text.
            if (memo.IsLocked)
            {
                var lockTitle = Utils.MakeLockTitle(memo.Title, memo.ContentTextOnly);
                LockTitle.Text = lockTitle;
                UnlockTitleText.Text = lockTitle;
                LockOverlay.Visibility = Visibility.Visible;
            }

            UpdateAlarmDisplay();
        }

        /// <summary>
        /// Saves the title and content now, and shows the saved mark for a moment.
        /// </summary>
        private void AutoSave()
        {
            AutoSaveTimerWithLogging("AutoSave");
            Memo.Title = TitleBox.Text;
            Memo.Content = XamlWriter.Save(MemoContent.Document);
            // The plain text has trailing whitespace trimmed, so a document reading "abc\r\n"
            // stores "abc"; this is the text used to build the lock title.
            Memo.ContentTextOnly = new TextRange(MemoContent.Document.ContentStart, MemoContent.Document.ContentEnd).Text.TrimEnd();
            MemoHelper.UpdateMemo(Memo);

            // Clearing the opacity animation makes a mark that is fading out fully visible again
            // before the timer restarts.
            SaveStatusText.BeginAnimation(OpacityProperty, null);
            SaveStatusText.Visibility = Visibility.Visible;
            saveStatusTimer.Stop();
            saveStatusTimer.Start();
        }

        /// <summary>
        /// Saves a moment after the last change.
        /// </summary>
        private void RestartAutoSaveTimer()
        {
            // Stop then Start resets the interval, so typing every half second keeps pushing the
            // save back until one second passes without a change.
            _autoSaveTimer.Stop();
            _autoSaveTimer.Start();
        }

        /// <summary>
        /// Saves the window's place and size.
        /// </summary>
        private void SaveSizeLocation()
        {
            Memo.Left = Left;
            Memo.Top = Top;
            Memo.Width = Width;
            Memo.Height = Height;
            MemoHelper.UpdateMemo(Memo);
        }

        /// <summary>
        /// Marks the bold, italic, underline and strike buttons when the selection has that format.
        /// </summary>
        private void UpdateFormattingButtonStates()
        {
            var selection = MemoContent.Selection;
            var decorations = selection.GetPropertyValue(Inline.TextDecorationsProperty) as TextDecorationCollection;
            // For a selection with mixed formats, GetPropertyValue returns
            // DependencyProperty.UnsetValue. Equals is then false and the `as` cast gives null, so
            // each button is left unmarked.
            MarkFormattingButton(BoldButton, FontWeights.Bold.Equals(selection.GetPropertyValue(TextElement.FontWeightProperty)));
            MarkFormattingButton(ItalicButton, FontStyles.Italic.Equals(selection.GetPropertyValue(TextElement.FontStyleProperty)));
            MarkFormattingButton(UnderlineButton, decorations?.Any(d => d.Location == TextDecorationLocation.Underline) == true);
            MarkFormattingButton(StrikeButton, decorations?.Any(d => d.Location == TextDecorationLocation.Strikethrough) == true);
        }

        private static void MarkFormattingButton(Button button, bool isMarked)
        {
            // A marked button gets black at alpha 0x22 (34 of 255, about 13%), a faint tint.
            button.Background = isMarked ? new SolidColorBrush(Color.FromArgb(0x22, 0, 0, 0)) : Brushes.Transparent;
        }

        /// <summary>
        /// Switches the input language to the system's default one.
        /// </summary>
        private void ForceMicrosoftIME()
        {
            System.Windows.Forms.InputLanguage.CurrentInputLanguage = System.Windows.Forms.InputLanguage.DefaultInputLanguage;
        }

        private void LogTrackedEvents()
        {
            foreach (var ((eventType, subType), count) in _eventTracker.GetAll())
            {
                // Each (type, subtype) pair is logged once per counted occurrence, and Reset
                // afterwards keeps a second call from logging the same events again.
                for (var i = 0; i < count; i++)
                    MemoHelper.LogMemoAction(eventType, TriggerSourceEnum.UserAction, subType);
            }
            _eventTracker.Reset();
        }

        private void NewMemoButton_Click(object sender, RoutedEventArgs e)
        {
            MemoHelper.CreateMemo();
        }

        private void MoreButton_Click(object sender, RoutedEventArgs e)
        {
            SettingsPopup.IsOpen = true;
        }

        private void MemoContent_TextChanged(object sender, TextChangedEventArgs e)
        {
            RestartAutoSaveTimer();
        }

        private void MemoContent_SelectionChanged(object sender, RoutedEventArgs e)
        {
            UpdateFormattingButtonStates();
        }

        private void TitleBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            TitlePlaceholder.Visibility = string.IsNullOrEmpty(TitleBox.Text) ? Visibility.Visible : Visibility.Collapsed;
            RestartAutoSaveTimer();
        }

        private void MemoContent_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // HasFlag also matches Ctrl+Shift+V; marking the event handled stops the RichTextBox's
            // own paste from running after the image paste.
            if (e.Key == Key.V && Keyboard.Modifiers.HasFlag(ModifierKeys.Control))
            {
                PasteImageFromClipboard();
                e.Handled = true;
            }
        }

        private void PasswordPopup_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            _isDraggingPasswordPopup = true;
            // The start point and offsets are kept so later moves can shift the popup relative to
            // where the drag began; capturing the mouse keeps move events coming when the pointer
            // leaves the border.
            _passwordPopupDragStart = e.GetPosition(this);
            _passwordPopupOffsetX = PasswordPopup.HorizontalOffset;
            _passwordPopupOffsetY = PasswordPopup.VerticalOffset;
            ((Border)sender).CaptureMouse();
        }

        private void TopBarContainer_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                // DragMove returns when the button is released, so the new place is saved after
                // the move. It throws InvalidOperationException when the left button is not down,
                // and that case is ignored.
                DragMove();
                SaveSizeLocation();
            }
            catch (InvalidOperationException)
            {
            }
        }

        private void MemoWindow_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            if (IsLoaded) SaveSizeLocation();
        }

        private void MemoWindow_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // While the alarm rings, any click on the window dismisses it, passing true only for a
            // one-time alarm.
            if (IsProcessingAlarms) DismissAlarm(Memo.AlarmRepeatType == AlarmTypeEnum.Once);
        }
    }
}
