/*
 * Manages a memo's image attachments and several small input handlers. Images are held in
 * _imageList. Pasting files or a bitmap inserts the bytes through MemoDatabase and appends an
 * item, and deleting removes the database row and the list entry. After each change,
 * UpdateImagePreview rebuilds the thumbnail list bound to ImagePreviewPanel, and a save stamps
 * Memo.UpdatedAt. Double-clicking a thumbnail, or choosing its menu item, opens ImageViewerWindow
 * modally over the whole list. Other handlers map Enter to popup buttons, turn the mouse wheel
 * into horizontal scrolling, toggle checklist icons in the rich text after a short delay, and
 * record change events in _eventTracker.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using ezmemo.CustomView;
using ezmemo.Enums;
using ezmemo.Extensions;
using ezmemo.ImageViewer;
using ezmemo.Models;
using ezmemo.Properties;
using StickerMemoApp.Data;
using Fenravik.Core.LoginKit.Controllers;
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Resources;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Xml.Linq;
using Button = System.Windows.Controls.Button;
using Color = System.Windows.Media.Color;
using FontFamily = System.Windows.Media.FontFamily;
using KeyEventArgs = System.Windows.Input.KeyEventArgs;
using MenuItem = System.Windows.Controls.MenuItem;
using MouseButtonEventArgs = System.Windows.Input.MouseButtonEventArgs;
using Size = System.Windows.Size;
using TextBox = System.Windows.Controls.TextBox;
using System.Windows.Forms;
using Clipboard = System.Windows.Clipboard;
using System.Drawing;
using System.Drawing.Imaging;
using System.Windows.Media.Effects;
using Fenravik.Core.Wpf.Enums;
using ezmemo.CustomControls;
using System.Net.Mail;
using System.Windows.Threading;
#pragma warning disable CS8602
#pragma warning disable CS8604

namespace ezmemo
{
    public partial class MemoWindow : Window
    {
        /// <summary>
        /// Context-menu delete. The menu item's CommandParameter carries the thumbnail's
        /// ImagePreviewItem.
        /// </summary>
        private void OnImageDeleteClick(object sender, RoutedEventArgs e)
        {
            if (sender is MenuItem menuItem && menuItem.CommandParameter is ImagePreviewItem item)
            {
                // A null ImageId skips the database delete, but the in-memory removal below still
                // runs.
                if (item.ImageId != null)
                {
                    MemoDatabase.DeleteMemoImage(item.ImageId.Value);
                }

                // Matches by ImageId rather than by reference. UpdateImagePreview binds freshly
                // made copies, so the parameter is never the same object as the list entry. A null
                // ImageId matches the first entry whose id is also null.
                var itemToRemove = _imageList.FirstOrDefault(x => x.ImageId == item.ImageId);
                if (itemToRemove != null)
                {
                    _imageList.Remove(itemToRemove);
                    UpdateImagePreview();
                    AutoSave();
                }

                // The timestamp, save and tracker update run even when no list entry matched.
                Memo.UpdatedAt = DateTime.Now;
                AutoSave();
                _eventTracker.Track(EventCallNameEnum.image_removed);
            }
        }

        
        private void Thumbnail_DoubleClick(object sender, MouseButtonEventArgs e)
        {
            // Single clicks fall through without doing anything; only the second click of a
            // double-click opens the viewer.
            if (e.ClickCount == 2)
            {
                if (sender is System.Windows.Controls.Border border)
                {
                    // 正しいバインド先を取得
                    if (border.DataContext is ImagePreviewItem clickedImage)
                    {
                        // The viewer receives the full _imageList plus the clicked item.
                        // ShowDialog blocks this window until the viewer closes.
                        var viewer = new ImageViewerWindow(_imageList, clickedImage)
                        {
                            Owner = this,
                            WindowStartupLocation = WindowStartupLocation.CenterOwner
                        };
                        viewer.ShowDialog();
                    }
                }
            }
        }

        private void UpdateImagePreview()
        {
            // A null or empty list clears the binding and hides the preview grid, so no empty
            // thumbnail strip is shown.
            if (_imageList == null || _imageList.Count() == 0)
            {
                ImagePreviewPanel.ItemsSource = null;
                ImagePreviewGrid.Visibility = Visibility.Collapsed;
                return;
            }

            var displayItems = new List<ImagePreviewItem>();

            // Each entry is copied into a new ImagePreviewItem with a fixed 110×110 thumbnail and
            // no overflow marker. These copies, not the list entries, are what the menu and click
            // handlers receive.
            for (int i = 0; i < _imageList.Count; i++)
            {
                displayItems.Add(new ImagePreviewItem 
                { 
                    Source = _imageList[i].Source,
                    ImageId = _imageList[i].ImageId,
                    IsOverflow = false,
                    OverflowText = "",
                    ThumbnailWidth = 110,
                    ThumbnailHeight = 110
                });
            }

            ImagePreviewPanel.ItemsSource = displayItems;
            ImagePreviewGrid.Visibility = displayItems.Count > 0 ? Visibility.Visible : Visibility.Collapsed;
        }

        /// <summary>
        /// The checks run in order: file drop list, then bitmap, then text. A branch that handles
        /// files or a bitmap returns before the later branches.
        /// </summary>
        private void PasteImageFromClipboard()
        {
            if (Clipboard.ContainsFileDropList())
            {
                var files = Clipboard.GetFileDropList();
                foreach (var file in files)
                {
                    if (File.Exists(file))
                    {
                        // Filters by a case-insensitive suffix. For example, PHOTO.JPG passes,
                        // while a .webp file is skipped without any message.
                        if (file.EndsWith(".jpg", StringComparison.OrdinalIgnoreCase) ||
                            file.EndsWith(".jpeg", StringComparison.OrdinalIgnoreCase) ||
                            file.EndsWith(".png", StringComparison.OrdinalIgnoreCase) ||
                            file.EndsWith(".bmp", StringComparison.OrdinalIgnoreCase) ||
                            file.EndsWith(".gif", StringComparison.OrdinalIgnoreCase))
                        {
                            // The limit of 20 is checked before each file. With 18 images and 4
                            // dropped files, two are added, then the message shows and break stops
                            // the loop. The two added images are still previewed and saved below.
                            if (_imageList.Count >= 20)
                            {
                                var messageBox = new CustomMessageBox(string.Format(ezmemo.Properties.Resources.Msg_MaxImageLimit, 20))
                                {
                                    Owner = this,
                                    WindowStartupLocation = WindowStartupLocation.CenterOwner
                                };
                                messageBox.ShowDialog();
                                break;
                            }
                            
                            var fileData = File.ReadAllBytes(file);
                            // The preview item is built with id 0 first. A null result skips the
                            // file before any database insert, and the real id is assigned after
                            // the insert.
                            var imageItem = MakeImagePreviewItem(0, fileData);
                            if (imageItem == null) continue;
                            imageItem.ImageId = MemoDatabase.InsertMemoImage(MemoId, fileData);
                            _imageList.Add(imageItem);
                        }
                    }
                }
                // Runs even when no file qualified, so a drop-list paste always ends in one
                // preview refresh and one save.
                UpdateImagePreview();
                SaveContentChange();
                return;
            }

            // Checks both the WPF and the WinForms clipboard, but reads the image only through
            // WinForms.
            if (Clipboard.ContainsImage() || System.Windows.Forms.Clipboard.ContainsImage())
            {
                // At the limit this branch returns outright, so no text is pasted either.
                if (_imageList.Count >= 20)
                {
                    var messageBox = new CustomMessageBox(string.Format(ezmemo.Properties.Resources.Msg_MaxImageLimit, 20))
                    {
                        Owner = this,
                        WindowStartupLocation = WindowStartupLocation.CenterOwner
                    };
                    messageBox.ShowDialog();
                    return;
                }

                try
                {
                    var image = System.Windows.Forms.Clipboard.GetImage();
                    // A null image, like an exception, falls through to the text branch.
                    if (image != null)
                    {
                        byte[] imageBytes;
                        using (var ms = new MemoryStream())
                        {
                            // Re-encodes the image. System.Drawing writes it as PNG, WPF decodes
                            // it with OnLoad so the frame does not depend on the stream, the frame
                            // is frozen, and it is encoded to PNG again. The stored bytes are
                            // therefore PNG whatever the clipboard held.
                            image.Save(ms, System.Drawing.Imaging.ImageFormat.Png);
                            ms.Position = 0;
                            var decoder = new PngBitmapDecoder(ms, BitmapCreateOptions.PreservePixelFormat, BitmapCacheOption.OnLoad);
                            var bitmapSource = decoder.Frames[0];
                            bitmapSource.Freeze();
                            var encoder = new PngBitmapEncoder();
                            encoder.Frames.Add(BitmapFrame.Create(bitmapSource));
                            using (var ms2 = new MemoryStream())
                            {
                                encoder.Save(ms2);
                                imageBytes = ms2.ToArray();
                            }
                        }

                        // On this path the database row is inserted before the preview item is
                        // built, the reverse of the file path.
                        int newImageId = MemoDatabase.InsertMemoImage(MemoId, imageBytes);
                        var imageItem = MakeImagePreviewItem(newImageId, imageBytes);
                        _imageList.Add(imageItem);
                        UpdateImagePreview();
                        SaveContentChange();
                        return;
                    }
                }
                catch (Exception)
                {
                    // 画像のコピーに失敗した場合はテキストやリッチテキストとして処理を続行
                }
            }

            if (Clipboard.ContainsText())
            {
                // Text paste is routed by the focused control. A TextBox uses its own Paste.
                if (Keyboard.FocusedElement is TextBox textBox)
                {
                    textBox.Paste();
                }
                else if (Keyboard.FocusedElement is System.Windows.Controls.RichTextBox richTextBox)
                {
                    // BeginChange and EndChange group the replace and the recolor into one undo
                    // unit. The finally block makes sure EndChange runs even if a step throws.
                    richTextBox.BeginChange();
                    try
                    {
                        var text = Clipboard.GetText();
                        // Setting Selection.Text inserts plain text, dropping any rich formatting
                        // from the clipboard. The selection then spans the inserted text.
                        richTextBox.Selection.Text = text;
                        // The inserted range takes MemoContent's foreground even when the focused
                        // box is a different RichTextBox.
                        new TextRange(richTextBox.Selection.Start, richTextBox.Selection.End).ApplyPropertyValue(TextElement.ForegroundProperty, MemoContent.Foreground);
                        // Collapses the selection to its end so the caret sits after the pasted
                        // text.
                        richTextBox.Selection.Select(richTextBox.Selection.End, richTextBox.Selection.End);
                    }
                    finally
                    {
                        richTextBox.EndChange();
                    }
                }
            }
        }

        private void ImagePreviewPanel_SizeChanged(object sender, SizeChangedEventArgs e)
        {
        }

        /// <summary>
        /// Accepts only .png, .jpg, .jpeg and .bmp, in any letter case. A path with no extension
        /// gives an empty string and returns false.
        /// </summary>
        private bool IsImageFile(string path)
        {
            var ext = System.IO.Path.GetExtension(path).ToLower();
            return ext == ".png" || ext == ".jpg" || ext == ".jpeg" || ext == ".bmp";
        }

        private void ShowImageClick(object sender, RoutedEventArgs e)
        {
            if ((sender as MenuItem)?.CommandParameter is ImagePreviewItem clickedImage)
            {
                var viewer = new ImageViewerWindow(_imageList, clickedImage)
                {
                    Owner = this,
                    WindowStartupLocation = WindowStartupLocation.CenterOwner
                };
                viewer.ShowDialog();
            }
        }

        private void OnImageSaveAsClick(object sender, RoutedEventArgs e)
        {
            // Needs a menu item whose parameter is an ImagePreviewItem, and an image source that
            // is a BitmapSource. Otherwise it returns with no dialog.
            if (!(sender is MenuItem menuItem) || !(menuItem.CommandParameter is ImagePreviewItem imageItem))
            {
                return;
            }

            if (!(imageItem.Source is BitmapSource bitmap))
            {
                return;
            }
            
            var dlg = new System.Windows.Forms.SaveFileDialog
            {
                Title = ezmemo.Properties.Resources.Dialog_SaveAs,
                Filter = ezmemo.Properties.Resources.File_ImageFilter,
                FileName = "image.png",
                DefaultExt = ".png"
            };

            if (dlg.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                string path = dlg.FileName;
                try
                {
                    // The encoder follows the extension of the chosen file name, not the dialog's
                    // filter. For example, "a.JPG" gives JPEG, while "a.tiff" or no extension gets
                    // PNG bytes under that name.
                    var encoder = GetEncoderByExtension(path);
                    encoder.Frames.Add(BitmapFrame.Create(bitmap));
                    // FileMode.Create overwrites an existing file at that path.
                    using (var fs = new FileStream(path, System.IO.FileMode.Create))
                    {
                        encoder.Save(fs);
                    }
                    var messageBox = new CustomMessageBox(ezmemo.Properties.Resources.Msg_SaveComplete)
                    {
                        Owner = this,
                        WindowStartupLocation = WindowStartupLocation.CenterOwner
                    };
                    messageBox.ShowDialog();
                }
                catch (Exception)
                {
                    var messageBox = new CustomMessageBox(ezmemo.Properties.Resources.Msg_SaveError)
                    {
                        Owner = this,
                        WindowStartupLocation = WindowStartupLocation.CenterOwner
                    };
                    messageBox.ShowDialog();
                }
            }
        }
        
        private BitmapEncoder GetEncoderByExtension(string path)
        {
            string ext = System.IO.Path.GetExtension(path).ToLower();
            // The extension is lowercased first, so the match ignores case.
            switch (ext)
            {
                case ".jpg":
                case ".jpeg":
                    return new JpegBitmapEncoder();
                case ".bmp":
                    return new BmpBitmapEncoder();
                case ".gif":
                    return new GifBitmapEncoder();
                case ".png":
                default:
                    return new PngBitmapEncoder();
            }
        }

        private void AlarmPopup_KeyDown(object sender, KeyEventArgs e)
        {
            // In WPF, Key.Enter and Key.Return are the same value, so this tests a single key.
            // Enter acts as a click on the popup's confirm button.
            if (e.Key == Key.Enter || e.Key == Key.Return)
            {
                btnAlarm.PerformClick();
                e.Handled = true; // イベントの伝播を止める
            }
        }

        private void PasswordPopup_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Enter || e.Key == Key.Return)
            {
                btnPasswordPopup.PerformClick();
                e.Handled = true; // イベントの伝播を止める
            }
        }

        private void UnlockPanel_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Enter || e.Key == Key.Return)
            {
                btnConfirmUnlock.PerformClick();
                e.Handled = true; // イベントの伝播を止める
            }
        }
        
        /// <summary>
        /// Turns the wheel into horizontal scrolling. Wheel up (positive Delta) moves one line left
        /// and wheel down one line right, whatever the Delta size. Handled suppresses the default
        /// vertical scroll.
        /// </summary>
        private void ScrollViewer_PreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            if (!(sender is ScrollViewer scrollViewer))
            {
                return;
            }
            if (e.Delta > 0)
            {
                scrollViewer.LineLeft();
            }
            else
            {
                scrollViewer.LineRight();
            }
            e.Handled = true;
        }

        /// <summary>
        /// Finds a checkbox button at the click point inside MemoContent. The button sits in an
        /// InlineUIContainer, either directly or through a parent inline, and its Image carries a
        /// Tag of "checked" or "unchecked".
        /// </summary>
        private void CheckboxBackupHandler(object sender, MouseButtonEventArgs e)
        {
            try
            {
                // クリック位置を取得
                TextPointer position = MemoContent.GetPositionFromPoint(e.GetPosition(MemoContent), true);
                if (position == null) return;
                // チェックボックスが設置されているか調べる
                InlineUIContainer container = null;
                if (position.Parent is InlineUIContainer uiContainer)
                {
                    container = uiContainer;
                }
                else if (position.Parent is Inline inline && inline.Parent is InlineUIContainer inlineUiContainer)
                {
                    container = inlineUiContainer;
                }
                UIElement element = container?.Child;
                // チェックボックスの取得
                Button btn = element as Button;
                if (btn != null)
                {
                    System.Windows.Controls.Image img = btn.Content as System.Windows.Controls.Image;
                    if (img != null)
                    {
                        // チェックボックスがクリックされたらマークのチェックを更新する
                        string checkState = img.Tag as string;
                        if (checkState == "checked" || checkState == "unchecked")
                        {
                            // 100ms遅延してマークの状態を確認・変更
                            var timer = new System.Windows.Threading.DispatcherTimer();
                            timer.Interval = TimeSpan.FromMilliseconds(100);
                            timer.Tick += (s, args) =>
                            {
                                // While _isCheckboxProcessing is set, the tick returns without
                                // stopping the timer, so it retries every 100 ms until the flag
                                // clears.
                                if (_isCheckboxProcessing) return;
                                timer.Stop();
                                if (img.Tag?.ToString() == checkState)
                                {
                                    // For example, "unchecked" becomes "checked": icon-check-on is
                                    // loaded, both Tags are set to "checked", and the paragraph is
                                    // struck through.
                                    string toggleState = checkState == "unchecked" ? "checked" : "unchecked";
                                    string imageUri = toggleState == "checked"
                                        ? "pack://application:,,,/Assets/icon-check-on.png"
                                        : "pack://application:,,,/Assets/icon-check.png";
                                    var bmp = new BitmapImage();
                                    bmp.BeginInit();
                                    bmp.UriSource = new Uri(imageUri);
                                    // OnLoad decodes the icon fully at EndInit, and Freeze makes
                                    // the bitmap immutable.
                                    bmp.CacheOption = BitmapCacheOption.OnLoad;
                                    bmp.EndInit();
                                    bmp.Freeze();
                                    img.Source = bmp;
                                    img.Tag = toggleState;
                                    btn.Tag = toggleState;
                                    // The strikethrough changes only when the container's direct
                                    // parent is a Paragraph. The icon and Tags change and the save
                                    // runs either way.
                                    if (container.Parent is Paragraph paragraph)
                                    {
                                        if (toggleState == "checked")
                                        {
                                            ApplyStrikethrough(paragraph);
                                        }
                                        else
                                        {
                                            RemoveStrikethrough(paragraph);
                                        }
                                    }
                                    SaveContentChange();
                                }
                            };
                            timer.Start();
                        }
                    }
                }
            }
            catch { }
        }
        
        /// <summary>
        /// Shared step after content edits: it stamps UpdatedAt, calls AutoSave and counts a
        /// memo_changed event.
        /// </summary>
        private void SaveContentChange()
        {
            Memo.UpdatedAt = DateTime.Now;
            AutoSave();
            _eventTracker.Track(EventCallNameEnum.memo_changed);
        }

        /// <summary>
        /// Only records a time, at most once an hour for each save type. DateTime.MinValue means
        /// nothing has been recorded yet. For example, with the last record at 10:00, a call at
        /// 10:30 changes nothing and a call at 11:00 records 11:00. Any other saveType value leaves
        /// both fields unchanged.
        /// </summary>
        private void AutoSaveTimerWithLogging(string saveType)
        {
            if (saveType == "AutoSaveTimer")
            {
                var now = DateTime.Now;
                if (_lastContentChangeLogTime == DateTime.MinValue || (now - _lastContentChangeLogTime).TotalHours >= 1)
                {
                    _lastContentChangeLogTime = now;
                }
            }
            
            if (saveType == "AutoSave")
            {
                var now = DateTime.Now;
                if (_lastAutoSaveLogTime == DateTime.MinValue || (now - _lastAutoSaveLogTime).TotalHours >= 1)
                {
                    _lastAutoSaveLogTime = now;
                }
            }
        }
        
        /// <summary>
        /// These button handlers only forward to the Execute method of PopupItemLogin and
        /// PopupItemPoint.
        /// </summary>
        private void BtnLogin_Click(object sender, RoutedEventArgs e)
        {
            PopupItemLogin.Execute();
        }
        
        private void BtnPoint_Click(object sender, RoutedEventArgs e)
        {
            PopupItemPoint.Execute();
        }
    }
}
