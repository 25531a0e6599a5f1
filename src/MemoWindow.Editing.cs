/*
 * Handles the editing side of a memo window: text formatting toggles, bullet and checklist
 * paragraphs, a draggable color palette, pinning, opacity, image attachment and closing. The
 * formatting and bullet handlers change the RichTextBox document directly, then call
 * UpdateFormattingButtonStates to refresh the toolbar and SaveContentChange to persist. Color
 * picks flow into ApplySelectedColor, and opacity flows into Memo.Opacity. Images are written to
 * MemoDatabase as soon as they are picked and are kept in _imageList for the preview strip.
 * Checklist clicks set _isCheckboxProcessing and clear it only at application-idle priority.
 * Closing saves the memo, then deletes it if it has no title, text, images, alarm or password.
 */
using ezmemo.CustomView;
using ezmemo.Common;
using ezmemo.Enums;
using ezmemo.Helper;
using ezmemo.Models;
using ezmemo.Properties;
using ezmemo.Service;
using Fenravik.Core;
using Fenravik.Core.Enums;
using Fenravik.Core.Wpf;
using StickerMemoApp.Data;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using TriggerSourceEnum = Fenravik.Core.Enums.TriggerSourceEnum;
using Window = System.Windows.Window;
using Cursors = System.Windows.Input.Cursors;
using HorizontalAlignment = System.Windows.HorizontalAlignment;
using MouseEventArgs = System.Windows.Input.MouseEventArgs;
using Image = System.Windows.Controls.Image;
using Color = System.Windows.Media.Color;
using FontFamily = System.Windows.Media.FontFamily;
using FontSizeConverter = System.Windows.FontSizeConverter;
using OpenFileDialog = Microsoft.Win32.OpenFileDialog;
using ezmemo.Extensions;

namespace ezmemo
{
    public partial class MemoWindow : Window
    {
        /// <summary>
        /// 자동 저장 타이머
        /// </summary>
        private DispatcherTimer _autoSaveTimer;
        /// <summary>
        /// 체크리스트를 변경하는 도중에 저장을 하지 않도록 플래그 설정
        /// </summary>
        private bool _isCheckboxProcessing = false;
        /// <summary>
        /// The memo being edited. Most handlers below read or write its fields, so it must be
        /// assigned before any of them runs.
        /// </summary>
        public MemoItem Memo;
        /// <summary>
        /// Reads through Memo, so it also needs Memo to be set. OnAddImageClick uses it as the
        /// owner id for inserted images.
        /// </summary>
        public int MemoId => Memo.Id;
        /// <summary>
        /// Preview entries for attached images. Its Count enforces the 20-image limit in
        /// OnAddImageClick and helps Close_Click decide whether the memo counts as empty.
        /// </summary>
        private ObservableCollection<ImagePreviewItem> _imageList = new();
        /// <summary>
        /// Receives the usage events raised for color, opacity and image changes.
        /// </summary>
        private MemoEventTracker _eventTracker;

        /// <summary>
        /// 팔레트 팝업의 드래그 처리를 위한 초기 마우스 위치 저장 변수
        /// </summary>
        private Point _colorPopupDragStartPoint;
        /// <summary>
        /// 팔레트 팝업에서 마우스 이동 시 팝업 위치 이동 처리
        /// </summary>
        private void ColorPopup_MouseMove(object sender, MouseEventArgs e)
        {
            // 왼쪽 마우스 버튼을 누른 상태로 드래그할 때만 동작
            // 사용자가 꾹 누르고 있고 팝업이 열려 있을 때만 위치 이동을 허용
            if (e.LeftButton == MouseButtonState.Pressed && ColorPopup.IsOpen)
            {
                Point currentPoint = e.GetPosition(this); // 현재 마우스 위치 기준으로 상대 좌표 계산
                // Each move applies only the change since the previous move event, not since the
                // drag began. For example, moving from (100,50) to (104,47) shifts the popup by +4
                // horizontally and -3 vertically, and the new point becomes the next reference.
                double deltaX = currentPoint.X - _colorPopupDragStartPoint.X;
                double deltaY = currentPoint.Y - _colorPopupDragStartPoint.Y;
                ColorPopup.HorizontalOffset += deltaX; // 팝업을 가로로 이동
                ColorPopup.VerticalOffset += deltaY;   // 팝업을 세로로 이동
                _colorPopupDragStartPoint = currentPoint; // 다음 계산을 위해 현재 위치 저장
            }
        }
        /// <summary>
        /// Ends a palette drag by releasing mouse capture and detaching this handler and the move
        /// handler from the window, so later mouse moves no longer reposition the popup.
        /// </summary>
        private void ColorPopup_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // 드래그 끝났으니 마우스 캡처 해제
            Mouse.Capture(null);

            // 중복 등록 방지
            this.MouseMove -= ColorPopup_MouseMove;
            this.MouseLeftButtonUp -= ColorPopup_MouseLeftButtonUp;
        }
        private void ColorPaletteButton_Click(object sender, RoutedEventArgs e)
        {
            // Offsets are reset every time the palette opens, so any position left by an earlier
            // drag is discarded. The -10 lifts the popup slightly above its anchor.
            ColorPopup.HorizontalOffset = 0;
            ColorPopup.VerticalOffset = -10;
            ColorPopup.IsOpen = true;
        }
        private void ColorButton_Click(object sender, RoutedEventArgs e)
        {
            // Swatch buttons carry their color in Background. Anything other than a solid brush is
            // ignored.
            if (sender is Button btn && btn.Background is SolidColorBrush brush)
            {
                // The brush's string form is the color as #AARRGGBB, which is shown in the hex box
                // before the color is applied.
                HexInput.Text = btn.Background.ToString();
                ApplySelectedColor(brush.Color);
                _eventTracker.Track(EventCallNameEnum.color_changed);
            }
        }
        private void ShowAdvancedColor_Click(object sender, RoutedEventArgs e)
        {
            // Opens the advanced picker. The event is tracked on opening, whether or not a color
            // is then chosen.
            AdvancedColorPanel.IsOpen = true;
            _eventTracker.Track(EventCallNameEnum.color_changed);
        }
        /// <summary>
        /// Converts hue in degrees, plus saturation and value as fractions, to RGB using the
        /// six-sector HSV formula.
        /// </summary>
        private Color ColorFromHSV(double hue, double saturation, double value)
        {
            // hi is the 60-degree sector and f is the position inside it. The modulo maps a hue of
            // 360 back to sector 0.
            int hi = (int)(hue / 60) % 6;
            double f = hue / 60 - Math.Floor(hue / 60);
            // Values are scaled to 0..255 before the byte casts, which truncate. For example, hue
            // 90 with s 1 and v 1 gives hi 1, f 0.5, v 255, p 0 and q 127 (127.5 truncated), so
            // the result is (127, 255, 0).
            value *= 255;
            byte v = (byte)value;
            byte p = (byte)(value * (1 - saturation));
            byte q = (byte)(value * (1 - f * saturation));
            byte t = (byte)(value * (1 - (1 - f) * saturation));
            // Each sector decides which of v, p, q and t fill red, green and blue. Hue 120 with
            // full saturation and value lands in sector 2 as (0, 255, 0).
            return hi switch
            {
                0 => Color.FromRgb(v, t, p),
                1 => Color.FromRgb(q, v, p),
                2 => Color.FromRgb(p, v, t),
                3 => Color.FromRgb(p, q, v),
                4 => Color.FromRgb(t, p, v),
                _ => Color.FromRgb(v, p, q),
            };
        }
        /// <summary>
        /// The last color picked on the advanced canvas.
        /// </summary>
        private Color _selectedColor;
        /// <summary>
        /// On every change from the canvas, updates the preview swatch, the hex box and the
        /// advanced button's background, stores the color and applies it.
        /// </summary>
        private void ColorCanvas_ColorChanged(object sender, RoutedPropertyChangedEventArgs<System.Windows.Media.Color> e)
        {
            var color = e.NewValue;
            PreviewColor.Fill = new SolidColorBrush(color);
            HexInput.Text = Utils.ColorToText(color);
            ShowAdvancedColorButton.Background = new SolidColorBrush(color);

            _selectedColor = color;
            ApplySelectedColor(_selectedColor);
        }

        /// <summary>
        /// Flips the pin state, mirrors it in Topmost and the button background, then persists it.
        /// A faint translucent black background marks a pinned memo.
        /// </summary>
        private void PinButton_Click(object sender, RoutedEventArgs e)
        {
            Memo.IsPinned = !Memo.IsPinned;
            Topmost = Memo.IsPinned;
            PinButton.Background = Memo.IsPinned
                ? new SolidColorBrush(Color.FromArgb(0x22, 0, 0, 0))
                : Brushes.Transparent;
            // If the database update throws, the memo and window are flipped back so the UI does
            // not show a pin state that was not stored. The exception is swallowed.
            try
            {
                MemoHelper.UpdateMemo(Memo);
            }
            catch
            {
                // 저장하지 못한 고정 상태는 되돌린다
                Memo.IsPinned = !Memo.IsPinned;
                Topmost = Memo.IsPinned;
                MarkFormattingButton(PinButton, Memo.IsPinned);
            }
        }
        /// <summary>
        /// 열려 있는 팝업 닫기
        /// </summary>
        private void ClosePopups()
        {
            // 설정 팝업이 열려 있으면 닫기
            if (SettingsPopup.IsOpen)
            {
                SettingsPopup.IsOpen = false;
            }
            // 달력 팝업이 열려 있으면 닫기
            if (CalendarPopup.IsOpen)
            {
                CalendarPopup.IsOpen = false;
            }
            // 알람 팝업이 열려 있으면 닫기
            if (AlarmPopup.IsOpen)
            {
                AlarmPopup.IsOpen = false;
            }
        }
        /// <summary>
        /// Marks the memo closed in storage when its window closes. During application exit the
        /// stored open state is left as it is, and a memo already marked closed is not written
        /// again.
        /// </summary>
        private void MemoWindow_Closed(object sender, EventArgs e)
        {
            if (App.AppInstance.IsAppExiting) return;
            if (!Memo.IsOpen) return; 
            Memo.IsOpen = false;
            MemoHelper.UpdateMemo(Memo);
        }

        private void Close_Click(object sender, RoutedEventArgs e)
        {
            // The timer is stopped and one save is made, so no timed save runs after this final
            // one.
            _autoSaveTimer?.Stop();
            AutoSave();
            // 빈 메모인지 체크
            bool isTitleEmpty = string.IsNullOrEmpty(Memo.Title);
            bool isContentEmpty = string.IsNullOrEmpty(Memo.ContentTextOnly);
            // 이미지가 없는지 체크 (이미지 리스트가 비어 있거나 null)
            bool isImageEmpty = _imageList == null || _imageList.Count() == 0;
            // 알람이 설정되지 않았는지 체크
            bool isAlarmEmpty = !Memo.AlarmTime.HasValue;
            // 비밀번호가 없는지 체크
            bool isPasswordEmpty = string.IsNullOrEmpty(Memo.PasswordHash);

            // **모든 조건을 만족해야 삭제**
            if (isTitleEmpty && isContentEmpty && isImageEmpty && isAlarmEmpty && isPasswordEmpty)
            {
                // A memo is deleted only when all five checks pass; one with only an image or only
                // an alarm is kept. An empty memo is removed from the database and the in-memory
                // store, and the deletion is logged as triggered by the close button.
                MemoDatabase.DeleteMemo(Memo.Id);
                DataStore.Instance.RemoveMemo(Memo);
                MemoHelper.LogMemoAction(EventCallNameEnum.memo_deleted, TriggerSourceEnum.memo_close_button, SubTypeEnum.delete);
            }

            // Runs for both empty and non-empty memos.
            MemoHelper.CloseMemo(Memo); // 창 닫기
        }

        /// <summary>
        /// The bold, italic, underline and strike handlers share one pattern: toggle the property
        /// on the selection or the caret's line, refresh the toolbar button states, then save.
        /// </summary>
        private void BoldButton_Click(object sender, RoutedEventArgs e)
        {
            ApplyTextPropertyToSelectionOrCaret(TextElement.FontWeightProperty, FontWeights.Bold);
            UpdateFormattingButtonStates();
            SaveContentChange();
        }

        private void ItalicButton_Click(object sender, RoutedEventArgs e)
        {
            ApplyTextPropertyToSelectionOrCaret(TextElement.FontStyleProperty, FontStyles.Italic);
            UpdateFormattingButtonStates();
            SaveContentChange();
        }

        private void UnderlineButton_Click(object sender, RoutedEventArgs e)
        {
            // Underline and strikethrough both set TextDecorations. Turning one off through
            // GetToggleValue assigns an empty collection, which clears the other as well.
            ApplyTextPropertyToSelectionOrCaret(Inline.TextDecorationsProperty, TextDecorations.Underline);
            UpdateFormattingButtonStates();
            SaveContentChange();
        }

        private void StrikeButton_Click(object sender, RoutedEventArgs e)
        {
            ApplyTextPropertyToSelectionOrCaret(Inline.TextDecorationsProperty, TextDecorations.Strikethrough);
            UpdateFormattingButtonStates();
            SaveContentChange();
        }

        /// <summary>
        /// Toggles a bullet on each paragraph of the selection, or on the caret's paragraph when
        /// nothing is selected.
        /// </summary>
        private void BulletButton_Click(object sender, RoutedEventArgs e)
        {
            var selection = MemoContent.Selection;
            TextRange range;

            if (!selection.IsEmpty)
            {
                range = new TextRange(selection.Start, selection.End);
            }
            else
            {
                var para = MemoContent.CaretPosition.Paragraph;
                // If the caret is not inside a paragraph, there is nothing to toggle.
                if (para == null) return;
                range = new TextRange(para.ContentStart, para.ContentEnd);
            }

            var start = range.Start;

            // Walks the range paragraph by paragraph. A null pointer at the end of the document
            // also stops the loop.
            while (start != null && start.CompareTo(range.End) < 0)
            {
                var para = start.Paragraph;

                if (para == null)
                {
                    // Positions outside any paragraph are stepped over one context position at a
                    // time.
                    start = start.GetNextContextPosition(LogicalDirection.Forward);
                    continue;
                }

                // 체크박스가 있으면 제거
                var existingCheckbox = para.Inlines
                    .OfType<InlineUIContainer>()
                    .FirstOrDefault(i => i.Child is Button);

                // Any checklist button is removed first, so a bullet replaces a checkbox rather
                // than joining it.
                if (existingCheckbox != null)
                {
                    para.Inlines.Remove(existingCheckbox);
                }

                var firstInline = para.Inlines.FirstInline;

                // 불릿/여백 제거
                if (firstInline is Run run && run.Text.StartsWith("• "))
                {
                    // Both a merged "• " run and a lone "•" run, optionally followed by a
                    // whitespace-only run, count as an existing bullet. Either form is removed and
                    // the indent is reset.
                    para.Inlines.Remove(firstInline);
                    para.TextIndent = 0;

                    if (para.Inlines.FirstInline is Run space && string.IsNullOrWhiteSpace(space.Text))
                        para.Inlines.Remove(space);
                }
                else if (firstInline is Run runBullet && runBullet.Text == "•")
                {
                    para.Inlines.Remove(runBullet);

                    if (para.Inlines.FirstInline is Run space && string.IsNullOrWhiteSpace(space.Text))
                        para.Inlines.Remove(space);

                    para.TextIndent = 0;
                }
                else if (!para.Inlines.OfType<Run>().Any(i => i.Text.StartsWith("•")))
                {
                    // A bullet is added only when no run in the paragraph starts with "•". For
                    // example, plain "abc" becomes "• abc" with a first-line indent of 4, and a
                    // second click removes both again.
                    if (para.Inlines.FirstInline != null)
                        para.Inlines.InsertBefore(para.Inlines.FirstInline, new Run("• "));
                    else
                        para.Inlines.Add(new Run("• "));

                    para.TextIndent = 4;
                }

                // Jumps to the first insertion position after this paragraph, which lies in the
                // next paragraph, so each paragraph is visited once.
                start = para.ContentEnd.GetNextInsertionPosition(LogicalDirection.Forward);
            }

            // The bullet button's background is cleared here, and its final state is left to
            // UpdateFormattingButtonStates.
            BulletButton.Background = Brushes.Transparent;
            UpdateFormattingButtonStates();
            SaveContentChange();
        }

        /// <summary>
        /// Toggles a clickable checkbox at the start of each paragraph in the selection. Paragraphs
        /// that already have one lose it; all others get one after any bullet is removed.
        /// </summary>
        private void CheckBoxButton_Click(object sender, RoutedEventArgs e)
        {
            var selection = MemoContent.Selection;
            // With no selection both ends are the caret, so only the caret's paragraph is
            // affected.
            var start = selection.IsEmpty ? MemoContent.CaretPosition : selection.Start;
            var end = selection.IsEmpty ? MemoContent.CaretPosition : selection.End;

            var paragraphs = GetParagraphsInRange(start, end);

            foreach (var para in paragraphs)
            {
                if (para == null) continue;

                // 버튼 기반 체크박스 있으면 제거
                var existingButtonCheckbox = para.Inlines
                    .OfType<InlineUIContainer>()
                    .FirstOrDefault(inline => inline.Child is Button);

                if (existingButtonCheckbox != null)
                {
                    para.Inlines.Remove(existingButtonCheckbox);
                    // Removing the checkbox is the whole action for that paragraph; it does not
                    // also get a new one.
                    continue;
                }

                var first = para.Inlines.FirstInline;

                // 불릿 제거 처리
                if (first is Run bulletRun && bulletRun.Text.StartsWith("• "))
                {
                    // The "• " form is removed together with its indent. A lone "•" run and a
                    // following whitespace-only run are removed instead.
                    para.Inlines.Remove(first);
                    para.TextIndent = 0;
                }
                else if (first is Run bulletSingleRun && bulletSingleRun.Text == "•")
                {
                    para.Inlines.Remove(first);
                    var space = para.Inlines.FirstInline as Run;
                    if (space != null && string.IsNullOrWhiteSpace(space.Text))
                        para.Inlines.Remove(space);
                }
                else if (first is Run emptyRun && string.IsNullOrEmpty(emptyRun.Text))
                {
                    // A paragraph whose first inline is an empty run is skipped and gets no
                    // checkbox. A paragraph with no inlines at all still gets one below.
                    continue;
                }

                // 버튼으로 체크박스 생성
                var icon = new System.Windows.Controls.Image
                {
                    Source = new BitmapImage(new Uri("pack://application:,,,/Assets/icon-check.png")),
                    SnapsToDevicePixels = true,
                    UseLayoutRounding = true,
                    VerticalAlignment = VerticalAlignment.Center,
                    Tag = "unchecked",
                };

                // The checkbox is a 14x14 button holding the icon. Because it is not focusable,
                // clicking it does not take keyboard focus from the editor.
                var checkboxButton = new System.Windows.Controls.Button
                {
                    Padding = new Thickness(1),
                    Margin = new Thickness(0, 3, 4, 0),
                    Width = 14,
                    Height = 14,
                    Background = Brushes.Transparent,
                    VerticalAlignment = VerticalAlignment.Top,
                    BorderThickness = new Thickness(0),
                    Cursor = Cursors.Hand,
                    Focusable = false,
                    Content = icon,
                    Tag = "unchecked",
                    SnapsToDevicePixels = true,
                    UseLayoutRounding = true 
                };

                // Each click flips the icon between its on and off images and strikes or unstrikes
                // every direct run in the owning paragraph. The state is read from the icon's Tag,
                // not the button's Tag.
                checkboxButton.Click += (s, ev) =>
                {
                    _isCheckboxProcessing = true;

                    var currentIcon = checkboxButton.Content as System.Windows.Controls.Image;
                    if (currentIcon == null)
                    {
                        _isCheckboxProcessing = false;
                        return;
                    }

                    // isChecked is the state after this click: a Tag of "unchecked", or no Tag,
                    // means the box is being checked now.
                    var isChecked = (currentIcon.Tag?.ToString() ?? "unchecked") == "unchecked";

                    var newUri = new Uri(isChecked
                        ? "pack://application:,,,/Assets/icon-check-on.png"
                        : "pack://application:,,,/Assets/icon-check.png");

                    // OnLoad caching reads the whole image at EndInit, and Freeze makes the bitmap
                    // immutable before it is assigned.
                    var newSource = new BitmapImage();
                    newSource.BeginInit();
                    newSource.CacheOption = BitmapCacheOption.OnLoad;
                    newSource.UriSource = newUri;
                    newSource.EndInit();
                    newSource.Freeze();

                    currentIcon.Source = newSource;
                    currentIcon.Tag = isChecked ? "checked" : "unchecked";

                    // The paragraph is looked up through the element tree at click time, so the
                    // handler acts on whatever paragraph currently holds the checkbox.
                    if (checkboxButton.Parent is InlineUIContainer container &&
                        container.Parent is Paragraph paragraph)
                    {
                        if (isChecked)
                        {
                            ApplyStrikethrough(paragraph);
                            UpdateFormattingButtonStates();
                        }
                        else
                        {
                            RemoveStrikethrough(paragraph);
                            UpdateFormattingButtonStates();
                        }
                    }
                    // The flag is cleared at ApplicationIdle priority, after pending dispatcher
                    // work of higher priority, rather than immediately.
                    Dispatcher.BeginInvoke(new Action(() => _isCheckboxProcessing = false), DispatcherPriority.ApplicationIdle);
                };

                // Centered baseline alignment keeps the button level with the text line.
                var checkboxInline = new InlineUIContainer(checkboxButton)
                {
                    BaselineAlignment = BaselineAlignment.Center
                };

                var targetFirst = para.Inlines.FirstInline;
                if (targetFirst != null)
                    para.Inlines.InsertBefore(targetFirst, checkboxInline);
                else
                    para.Inlines.Add(checkboxInline);
            }

            // Saves once, after all paragraphs are updated.
            SaveContentChange();

            // Schedules the processing flag to be cleared once the dispatcher reaches idle
            // priority after the insertions.
            Dispatcher.BeginInvoke(new Action(() =>
            {
                _isCheckboxProcessing = false;
            }), DispatcherPriority.ApplicationIdle);
        }

        /// <summary>
        /// Lets the user pick image files, stores each one in the database straight away and adds a
        /// preview, stopping at 20 images.
        /// </summary>
        private void OnAddImageClick(object sender, RoutedEventArgs e)
        {
            var dialog = new OpenFileDialog
            {
                Filter = "Image Files (*.png;*.jpg;*.jpeg;*.bmp)|*.png;*.jpg;*.jpeg;*.bmp",
                Multiselect = true
            };

            if (dialog.ShowDialog() == true)
            {
                foreach (var filePath in dialog.FileNames)
                {
                    // The limit counts images already attached plus those added in this loop. For
                    // example, with 18 attached and 5 chosen, two are added, then the message is
                    // shown and the rest are skipped.
                    if (_imageList.Count >= 20)
                    {
                        var limitMessageBox = new CustomMessageBox(string.Format(Properties.Resources.Msg_MaxImageLimit, 20), false, null)
                        {
                            Owner = this,
                            WindowStartupLocation = WindowStartupLocation.CenterOwner
                        };
                        limitMessageBox.ShowDialog();
                        break;
                    }

                    var fileBytes = File.ReadAllBytes(filePath);
                    // An empty file yields null and is skipped before anything is written to the
                    // database. The 0 passed here is overwritten on the next line by the id that
                    // InsertMemoImage returns.
                    var previewItem = MakeImagePreviewItem(0, fileBytes);
                    if (previewItem == null) continue;
                    previewItem.ImageId = MemoDatabase.InsertMemoImage(MemoId, fileBytes);
                    _imageList.Add(previewItem);
                }
                // The preview refresh, timestamp update and save run once after the loop, even if
                // every file was skipped.
                UpdateImagePreview();
                Memo.UpdatedAt = DateTime.Now;
                AutoSave();
                _eventTracker.Track(EventCallNameEnum.image_added);
            }
        }

        private void OpacitySlider_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            // The window's opacity follows the slider at once, even during initialization.
            this.Opacity = e.NewValue;

            // 로딩 중이거나 Memo 설정 전에는 저장하지 않도록 방어
            if (!this.IsLoaded) return;

            // The value is copied into Memo only after load. Saving is left to the auto-save timer
            // instead of happening here.
            Memo.Opacity = e.NewValue;

            RestartAutoSaveTimer();
            _eventTracker.Track(EventCallNameEnum.opacity_changed);
        }
        /// <summary>
        /// Collects the distinct paragraphs between start and end, including end, in document
        /// order. When start equals end, this gives just the caret's paragraph, or none if the
        /// caret is not in one.
        /// </summary>
        private IEnumerable<Paragraph> GetParagraphsInRange(TextPointer start, TextPointer end)
        {
            var paragraphs = new List<Paragraph>();
            var pointer = start;

            while (pointer != null && pointer.CompareTo(end) <= 0)
            {
                var para = pointer.Paragraph;
                // Many positions fall inside one paragraph, so the linear Contains check drops the
                // repeats.
                if (para != null && !paragraphs.Contains(para))
                {
                    paragraphs.Add(para);
                }

                pointer = pointer.GetNextContextPosition(LogicalDirection.Forward);
            }

            return paragraphs;
        }
        /// <summary>
        /// Only runs placed directly in the paragraph are changed; text inside nested spans keeps
        /// its decoration.
        /// </summary>
        private static void ApplyStrikethrough(Paragraph para)
        {
            foreach (var inline in para.Inlines)
            {
                if (inline is Run run)
                {
                    run.TextDecorations = TextDecorations.Strikethrough;
                }
            }
        }
        private static void RemoveStrikethrough(Paragraph para)
        {
            foreach (var inline in para.Inlines)
            {
                if (inline is Run run)
                {
                    // Setting null removes every decoration on the run, including underline, not
                    // only the strikethrough.
                    run.TextDecorations = null; 
                }
            }
        }
        /// <summary>
        /// Scans the document for paragraphs holding CheckBox controls. Their Checked and Unchecked
        /// events are wired to strike or unstrike the paragraph, and the strike is synced with each
        /// box's current state.
        /// </summary>
        private void AttachCheckboxEvents()
        {
            var doc = MemoContent.Document;
            // Visiting every element start also reaches paragraphs nested inside other blocks, not
            // only top-level ones.
            for (TextPointer ptr = doc.ContentStart; ptr != null && ptr.CompareTo(doc.ContentEnd) < 0; ptr = ptr.GetNextContextPosition(LogicalDirection.Forward))
            {
                if (ptr.GetPointerContext(LogicalDirection.Forward) == TextPointerContext.ElementStart)
                {
                    var element = ptr.GetAdjacentElement(LogicalDirection.Forward);
                    if (element is Paragraph para)
                    {
                        foreach (var inline in para.Inlines)
                        {
                            if (inline is InlineUIContainer container && container.Child is CheckBox checkbox)
                            {
                                // 취소선 적용 이벤트 연결
                                checkbox.Checked += (s, e) => ApplyStrikethrough(para);
                                // Both handlers capture the paragraph found during this scan.
                                checkbox.Unchecked += (s, e) => RemoveStrikethrough(para);

                                // 초기 상태에도 체크된 상태면 취소선 적용
                                if (checkbox.IsChecked == true)
                                    ApplyStrikethrough(para);
                                else
                                    RemoveStrikethrough(para);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// 블릿 / 체크박스 존재 여부까지 고려한 토글 함수
        /// Bold, Italic 토글 시 체크박스/불릿은 건드리지 않도록 보완
        /// </summary>
        /// <param name="property">적용할 텍스트 속성 (Bold, Italic 등)</param>
        /// <param name="styleValue">적용할 스타일 값 (예: FontWeights.Bold)</param>
        private void ApplyTextPropertyToSelectionOrCaret(DependencyProperty property, object styleValue)
        {
            var selection = MemoContent.Selection;

            // With a selection, the toggle is decided for the selection as a whole.
            if (!selection.IsEmpty)
            {
                // 선택된 영역의 속성 확인
                object current = selection.GetPropertyValue(property);

                // 현재 스타일이 Bold(또는 Italic 등)와 같은지 확인
                bool alreadyApplied = current != DependencyProperty.UnsetValue && current.Equals(styleValue);

                // 스타일 토글 적용 (이미 적용되어 있으면 해제)
                object toggleValue = GetToggleValue(property, styleValue, alreadyApplied);

                // GetPropertyValue returns UnsetValue for mixed formatting, which counts as not
                // applied. For example, a half-bold selection becomes fully bold on the first
                // click and normal on the second.
                if (toggleValue != null)
                {
                    selection.ApplyPropertyValue(property, toggleValue);
                }
            }
            else
            {
                // 커서가 텍스트 일부에 있을 경우 (영역 선택 없이 커서만 위치한 경우)
                var caretPos = MemoContent.CaretPosition;

                // Without a selection, the style covers the whole visual line holding the caret:
                // from its start to the next line's start, or to the document end on the last
                // line.
                var startOfLine = caretPos.GetLineStartPosition(0);
                var nextLineStart = caretPos.GetLineStartPosition(1) ?? MemoContent.Document.ContentEnd;

                var formatStart = startOfLine;

                // 줄의 시작 부분에 블릿이나 체크박스가 있을 경우 건너뛰기
                string[] skipPrefixes = { "•", "[ ]", "[x]", "☐", "☑" };

                // The prefix test uses the trimmed text, but the offset comes from the untrimmed
                // text, so leading spaces are counted. For example, "  • hello" gives IndexOf 2
                // plus length 1, so formatting starts 3 characters into the line, just after the
                // bullet.
                var lineRange = new TextRange(startOfLine, nextLineStart);
                string lineText = lineRange.Text.TrimStart(); // 공백 제거 비교

                foreach (var prefix in skipPrefixes)
                {
                    if (lineText.StartsWith(prefix))
                    {
                        // 시작 인덱스 찾아서 prefix 길이만큼 건너뛰기
                        int offset = lineRange.Text.IndexOf(prefix) + prefix.Length;

                        // 정확한 위치 계산
                        formatStart = GetTextPointerAtOffset(startOfLine, offset);
                        break;
                    }
                }

                // 텍스트 포맷 적용 영역 재설정
                var formatRange = new TextRange(formatStart, nextLineStart);

                // 현재 텍스트 포맷 상태 확인
                object current = formatRange.GetPropertyValue(property);
                // This branch also treats a null value as not applied.
                bool alreadyApplied = current != null && current != DependencyProperty.UnsetValue && current.Equals(styleValue);

                // 토글 값 계산
                object toggleValue = GetToggleValue(property, styleValue, alreadyApplied);

                if (toggleValue != null)
                {
                    // 스타일 적용
                    formatRange.ApplyPropertyValue(property, toggleValue);
                }
            }
        }

        /// <summary>
        /// 블릿이나 체크박스 뒤의 문자 시작 위치를 계산
        /// </summary>
        private TextPointer GetTextPointerAtOffset(TextPointer start, int offset)
        {
            int current = 0;
            var pointer = start;

            // 지정된 문자 오프셋까지 반복하며 TextPointer를 전진
            while (pointer != null && current < offset)
            {
                // Only text symbols are counted; element edges and embedded objects such as
                // checkbox containers are stepped over without adding to the count. For example,
                // with a single run "  • hello", offset 3 falls inside that 9-character run and
                // the pointer lands just after the bullet.
                if (pointer.GetPointerContext(LogicalDirection.Forward) == TextPointerContext.Text)
                {
                    int runLength = pointer.GetTextRunLength(LogicalDirection.Forward);
                    if (current + runLength >= offset)
                    {
                        return pointer.GetPositionAtOffset(offset - current, LogicalDirection.Forward);
                    }
                    current += runLength;
                    pointer = pointer.GetPositionAtOffset(runLength, LogicalDirection.Forward);
                }
                else
                {
                    pointer = pointer.GetNextContextPosition(LogicalDirection.Forward);
                }
            }

            // Returns start when the offset is 0, or when the text runs out before the offset is
            // reached.
            return pointer ?? start; // 유효하지 않으면 start 반환
        }

        /// <summary>
        /// 스타일 토글 처리 (예: Bold 적용/해제)
        /// </summary>
        private object GetToggleValue(DependencyProperty property, object styleValue, bool isApplied)
        {
            // When the style is not applied, the requested value is returned. When it is applied,
            // known properties get their neutral value, and any other property gets UnsetValue,
            // which is not null and so passes the callers' null check.
            if (!isApplied) return styleValue;

            if (property == TextElement.FontWeightProperty) return FontWeights.Normal;
            if (property == TextElement.FontStyleProperty) return FontStyles.Normal;
            // An empty collection clears both underline and strikethrough.
            if (property == Inline.TextDecorationsProperty) return new TextDecorationCollection();
            if (property == TextElement.FontSizeProperty) return 12.0; // Font Size 기본값

            return DependencyProperty.UnsetValue;
        }
        /// <summary>
        /// Flattens top-level paragraphs to plain text, one line per paragraph. CheckBox controls
        /// are written as "[x]" or "[ ]" and direct runs as their text. Other blocks, other inline
        /// containers and nested spans add nothing.
        /// </summary>
        public static string SerializeRichTextBoxToTextWithCheckboxes(RichTextBox richTextBox)
        {
            var sb = new StringBuilder();

            foreach (var block in richTextBox.Document.Blocks)
            {
                if (block is Paragraph paragraph)
                {
                    foreach (var inline in paragraph.Inlines)
                    {
                        if (inline is InlineUIContainer container && container.Child is CheckBox checkbox)
                        {
                            sb.Append(checkbox.IsChecked == true ? "[x]" : "[ ]");
                        }
                        else if (inline is Run run)
                        {
                            sb.Append(run.Text);
                        }
                    }
                    sb.AppendLine(); // 한 문단 끝나면 줄바꿈
                }
            }
            return sb.ToString();
        }
        /// <summary>
        /// Builds a preview entry from raw bytes. The first argument is stored as ImageId and the
        /// bytes are kept as RawData. A zero-length array returns null, and so does a bitmap that
        /// Utils cannot build.
        /// </summary>
        private ImagePreviewItem MakeImagePreviewItem(int memoId, byte[]? imageBytes)
        {
            if (imageBytes != null && imageBytes.Length == 0) return null;

            var bmp = Utils.CreateBitmapFromBytes(imageBytes);
            if (bmp == null) return null;

            return new ImagePreviewItem
            {
                Source = bmp,
                ImageId = memoId,
                IsOverflow = false,
                OverflowText = "",
                RawData = imageBytes,
            };
        }

    }
}
