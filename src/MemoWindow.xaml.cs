/*
 * Handles the memo window's password lock, the red perimeter flash, and the HH:mm time selector
 * field. Setting a password through the dialog or the popup stores a hash on Memo, saves it
 * through MemoHelper, and shows LockOverlay. Clicking the overlay lets the user drag the window or
 * open UnlockPanel. A correct unlock clears the lock and the hash and logs the action.
 * BeginPerimeterRepeat runs a DispatcherTimer that replays ShowPerimeterSlideSimultaneous until
 * StopPerimeterRepeat or the window's Closed event. The time selector handlers rewrite the text
 * box digit by digit, so it always holds a five-character clamped time.
 */
using ezmemo.Common;
using ezmemo.Helper;
using ezmemo.Enums;
using ezmemo.Models;
using Fenravik.Core.Enums;
using ezmemo.Properties;
using System;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Effects;
using System.Windows.Shapes;
using System.Windows.Threading;
using MemoItem = ezmemo.Models.MemoItem;
using Point = System.Windows.Point;
using TriggerSourceEnum = Fenravik.Core.Enums.TriggerSourceEnum;
namespace ezmemo;

public partial class MemoWindow : Window
{
    #region パスワード設定時のドラッグ移動処理

    // ---- ドラッグ移動処理 ----
    private void PasswordPopup_MouseMove(object sender, MouseEventArgs e)
    {
        // The drag flag, last pointer position and accumulated offsets are fields shared with the
        // button-up handler; nothing moves unless the flag is set.
        if (_isDraggingPasswordPopup)
        {
            var currentPos = e.GetPosition(this);
            var deltaX = currentPos.X - _passwordPopupDragStart.X;
            var deltaY = currentPos.Y - _passwordPopupDragStart.Y;

            // Only the movement since the previous MouseMove is added, so the popup keeps its
            // running offset across many small moves.
            _passwordPopupOffsetX += deltaX;
            _passwordPopupOffsetY += deltaY;

            PasswordPopup.HorizontalOffset = _passwordPopupOffsetX;
            PasswordPopup.VerticalOffset = _passwordPopupOffsetY;

            // The reference point is reset after every move; without this the same delta would be
            // added again on each later event and the popup would run away from the pointer.
            _passwordPopupDragStart = currentPos;
        }
    }

    private void PasswordPopup_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
    {
        // The cast assumes the handler is attached to a Border; releasing capture lets other
        // elements receive mouse input again.
        _isDraggingPasswordPopup = false;
        ((Border)sender).ReleaseMouseCapture();
    }

    #endregion

    // ---- パスワード設定／解除ボタン ----
    private void SetPassword_Click(object sender, RoutedEventArgs e)
    {
        // The settings popup is closed before the modal dialog opens, so it does not stay on
        // screen behind or over the dialog.
        SettingsPopup.IsOpen = false;
        ForceMicrosoftIME();
        var passwordWindow = new PasswordSettingWindow(TitleBox.Text)
        {
            Owner = this,
            WindowStartupLocation = WindowStartupLocation.CenterOwner
        };
        // ShowDialog blocks until the dialog closes; only an explicit true result locks the memo,
        // and false or null leaves everything unchanged.
        var result = passwordWindow.ShowDialog();
        if (result == true)
        {
            // タイトルボックスに入力したタイトルを反映
            TitleBox.Text = passwordWindow.MemoTitle;
            Title = "ezMemo - " + passwordWindow.MemoTitle;
            // Lockoverlay の色を Memobody と同じにする
            var bgBrush = MemoBody.Background;
            // Example of the text colour choice below: white (255,255,255) gives 255, above 186,
            // so the title is black; the flash red (229,99,83) gives about 68.5+58.1+9.5=136, so
            // the title is white.
            Lockborder.CornerRadius = new CornerRadius(5);
            if (bgBrush is SolidColorBrush scb)
            {
                // 明るさの計算
                double brightness = (scb.Color.R * 0.299) + (scb.Color.G * 0.587) + (scb.Color.B * 0.114);

                // メモ帳の背景色に合わせて文字色を切り替える
                LockTitle.Foreground = brightness > 186 ? Brushes.Black : Brushes.White;
            }

            // All lock fields are set on Memo before UpdateMemo, so the saved record already holds
            // the new title, the locked flag and the hash.
            Memo.Title = passwordWindow.MemoTitle;
            Memo.IsLocked = true;
            Memo.PasswordHash = Utils.HashPassword(passwordWindow.Password);
            MemoHelper.UpdateMemo(Memo);
            // The overlay title and the unlock panel title come from the same MakeLockTitle
            // result, built from the title and the plain-text content.
            var lockTitle = Utils.MakeLockTitle(Memo.Title, Memo.ContentTextOnly);
            UnlockTitleText.Text = lockTitle;
            // Lockoverlay に表示するタイトルを設定
            LockTitle.Text = lockTitle;
            // The overlay is shown with the unlock panel hidden, so the user must click the
            // overlay before a password box appears.
            LockOverlay.Visibility = Visibility.Visible;
            UnlockPanel.Visibility = Visibility.Collapsed;
        }
        return;
    }

    private void CancelPasswordPopup(object sender, RoutedEventArgs e)
    {
        PasswordPopup.IsOpen = false;
    }

    #region パスワード設定プレースホルダー、パスワードタイトル変更時処理

    private void PasswordTitleTextBox_TextChanged(object sender, TextChangedEventArgs e)
    {
        // The popup's title box is mirrored into the main TitleBox while typing, and an empty
        // value clears it.
        if (PasswordTitleTextBox.Text == null || PasswordTitleTextBox.Text == "")
        {
            TitleBox.Text = "";
            // プレースホルダーを表示
            TitlePlaceholder.Visibility = Visibility.Visible;
        }
        else
        {
            // プレースホルダーを非表示
            TitlePlaceholder.Visibility = Visibility.Collapsed;
            // TitlePlaceholder belongs to the main title box; the popup's own placeholder is
            // updated separately below.
            TitleBox.Text = PasswordTitleTextBox.Text;
        }

        UpdatePasswordTitlePlaceholderVisibility();
    }

    private void PasswordTitleTextBox_GotFocus(object sender, RoutedEventArgs e)
    {
        UpdatePasswordTitlePlaceholderVisibility();
    }

    private void PasswordTitleTextBox_LostFocus(object sender, RoutedEventArgs e)
    {
        UpdatePasswordTitlePlaceholderVisibility();
    }

    private void UpdatePasswordTitlePlaceholderVisibility()
    {
        // IsNullOrWhiteSpace means a title made only of spaces still shows the placeholder once
        // focus leaves. The password boxes below use IsNullOrEmpty, so a single space there hides
        // their placeholders.
        PasswordTitlePlaceholder.Visibility = string.IsNullOrWhiteSpace(PasswordTitleTextBox.Text) && !PasswordTitleTextBox.IsFocused ? Visibility.Visible : Visibility.Collapsed;
    }

    private void PasswordBox1_PasswordChanged(object sender, RoutedEventArgs e)
    {
        UpdatePasswordBox1PlaceholderVisibility();
    }

    private void PasswordBox1_GotFocus(object sender, RoutedEventArgs e)
    {
        UpdatePasswordBox1PlaceholderVisibility();
    }

    private void PasswordBox1_LostFocus(object sender, RoutedEventArgs e)
    {
        UpdatePasswordBox1PlaceholderVisibility();
    }

    /// <summary>
    /// Runs on every change and on focus in and out. While the box has focus the placeholder is
    /// always hidden, even when it is empty.
    /// </summary>
    private void UpdatePasswordBox1PlaceholderVisibility()
    {
        // 入力中にマウスを離し、フォーカスがなくても何も入力されていなければ表示
        PasswordBox1Placeholder.Visibility = string.IsNullOrEmpty(PasswordBox1.Password) && !PasswordBox1.IsFocused ? Visibility.Visible : Visibility.Collapsed;
    }

    private void PasswordBox2_PasswordChanged(object sender, RoutedEventArgs e)
    {
        // Editing the confirmation box hides any earlier error. Editing the first box does not, so
        // the message stays until the user changes the confirmation or presses the button again.
        UpdatePasswordBox2PlaceholderVisibility();
        // 確認用パスワード入力時のメッセージの非表示のみ
        PasswordMismatchMessage.Visibility = Visibility.Collapsed;
    }

    private void PasswordBox2_GotFocus(object sender, RoutedEventArgs e)
    {
        UpdatePasswordBox2PlaceholderVisibility();
    }

    private void PasswordBox2_LostFocus(object sender, RoutedEventArgs e)
    {
        UpdatePasswordBox2PlaceholderVisibility();
    }

    private void UpdatePasswordBox2PlaceholderVisibility()
    {
        // 入力中にマウスを離し、フォーカスがなくても何も入力されていなければ表示
        PasswordBox2Placeholder.Visibility = string.IsNullOrEmpty(PasswordBox2.Password) && !PasswordBox2.IsFocused ? Visibility.Visible : Visibility.Collapsed;
    }

    #endregion

    // パスワード設定ポップアップ内のボタン押下時の処理
    private void ConfirmPasswordPopup(object sender, RoutedEventArgs e)
    {
        var title = PasswordTitleTextBox.Text;
        var password = PasswordBox1.Password;
        var passwordConfirm = PasswordBox2.Password;

        // Length is checked before matching. "abc" twice shows the minimum-length message, while
        // "abcd" and "abce" pass this check and fail the next one.
        if (password.Length < 4)
        {
            PasswordMismatchMessage.Text = Properties.Resources.Validation_PasswordMinLength;
            PasswordMismatchMessage.Visibility = Visibility.Visible;
            return;
        }

        // Comparison is ordinal and case-sensitive, so "Abcd" and "abcd" count as a mismatch.
        if (password != passwordConfirm)
        {
            PasswordMismatchMessage.Text = Properties.Resources.Validation_PasswordMismatch;
            PasswordMismatchMessage.Visibility = Visibility.Visible;
            return;
        }
        PasswordMismatchMessage.Visibility = Visibility.Collapsed;
        PasswordPopup.IsOpen = false;

        // Lockoverlay の色を Memobody と同じにする
        var bgBrush = MemoBody.Background;
        Lockborder.CornerRadius = new CornerRadius(5);
        if (bgBrush is SolidColorBrush scb)
        {
            // 明るさの計算
            double brightness = (scb.Color.R * 0.299) + (scb.Color.G * 0.587) + (scb.Color.B * 0.114);

            // メモ帳の背景色に合わせて文字色を切り替える
            LockTitle.Foreground = brightness > 186 ? Brushes.Black : Brushes.White;
        }

        Memo.Title = title;
        Memo.IsLocked = true;
        // At this point passwordConfirm equals password, so hashing either one stores the same
        // value.
        Memo.PasswordHash = Utils.HashPassword(passwordConfirm);
        MemoHelper.UpdateMemo(Memo);
        var lockTitle = Utils.MakeLockTitle(Memo.Title, Memo.ContentTextOnly);
        UnlockTitleText.Text = lockTitle;
        // Lockoverlay に表示するタイトルを設定
        LockTitle.Text = lockTitle;
        LockOverlay.Visibility = Visibility.Visible;
        UnlockPanel.Visibility = Visibility.Collapsed;
    }

    #region LockOverlayをクリックするとタイトルバーを移動する処理

    private void LockOverlay_Click(object sender, MouseButtonEventArgs e)
    {
        // ① LockOverlayをドラッグしてウインドウを移動する
        if (e.LeftButton == MouseButtonState.Pressed)
        {
            // DragMove runs for any left press, including presses that land inside UnlockPanel; it
            // returns when the button is released, and SaveSizeLocation then stores the new
            // position.
            try
            {
                DragMove();
                SaveSizeLocation();
            }
            catch
            {
            } // マウス操作のタイミングによっては例外が出ることがあるので握りつぶす
        }

        // ② 従来のパネル表示処理（パネルが見えている間はパネル暗処理を行わない）
        if (e.OriginalSource is DependencyObject dependencyObject && UnlockPanel.IsAncestorOf(dependencyObject))
        {
            // UnlockPanel自体やその子要素がクリックされた場合は、LockOverlayのクリック処理を実行しない
            return;
        }

        // For clicks outside UnlockPanel, any earlier input is cleared and focus moves to the box,
        // so the user can type right away.
        UnlockPanel.Visibility = Visibility.Visible;
        UnlockPasswordBox.Clear();
        UnlockPasswordBox.Focus();
    }

    private void CancelUnlock_Click(object sender, RoutedEventArgs e)
    {
        UnlockPanel.Visibility = Visibility.Collapsed;
    }

    private void ConfirmUnlock_Click(object sender, RoutedEventArgs e)
    {
        // On success the lock is removed for good rather than only hidden. IsLocked becomes false
        // and the hash becomes empty, so the memo is saved unlocked.
        if (VerifyPassword(Memo, UnlockPasswordBox.Password))
        {
            LockOverlay.Visibility = Visibility.Collapsed;
            UnlockPanel.Visibility = Visibility.Collapsed;
            // The overlay and panel are hidden before the memo is saved, and the unset action is
            // logged only on this success path.
            Memo.IsLocked = false;
            Memo.PasswordHash = "";
            MemoHelper.UpdateMemo(Memo);
            // データベースのログを残す
            MemoHelper.LogMemoAction(
                EventCallNameEnum.password_unset,
                TriggerSourceEnum.ui_button
            );
        }
        else
        {
            // The message stays visible until the unlock box's PasswordChanged handler hides it.
            UnlockPasswordMismatchMessage.Visibility = Visibility.Visible;
        }
    }

    private void UnlockPassword_PasswordChanged(object sender, RoutedEventArgs e)
    {
        UnlockPasswordMismatchMessage.Visibility = Visibility.Collapsed;
    }

    #endregion

    private bool VerifyPassword(MemoItem memo, string inputPassword)
    {
        // Hashes the input with the same Utils.HashPassword used when locking and compares the
        // strings. A match needs the hash of the input to equal the stored string exactly.
        return memo.PasswordHash == Utils.HashPassword(inputPassword);
    }

    #region Windowが閉じられるまでふらめを走らせ続ける処理

    /// <summary>
    /// Starts or restarts the repeating flash. With the defaults, one flash lasts 200+380+200=780
    /// ms, and the timer ticks every 900 ms, so the first flash begins about 900 ms after this
    /// call.
    /// </summary>
    public void BeginPerimeterRepeat(long memoId, int inMs = 200, int holdMs = 380, int outMs = 200,
        double thickness = 2, double inset = 0)
    {
        EffectCanvas.Visibility = Visibility.Visible;
        var host = EffectCanvas;
        if (host is null) return;
        // Shows, restores and activates the window so the flash can be seen. Setting Topmost to
        // true and back to false raises the window above others without leaving it topmost.
        if (this.Visibility != Visibility.Visible) this.Show();
        if (this.WindowState == WindowState.Minimized) this.WindowState = WindowState.Normal;
        this.Activate();
        if (!this.Topmost) { this.Topmost = true; this.Topmost = false; }
        host.Visibility = Visibility.Visible;
        host.Children.Clear();
        // Any earlier timer is stopped before it is replaced, so only one repeat loop drives the
        // canvas.
        _perimeterTimer?.Stop();
        var total = inMs + holdMs + outMs;
        _perimeterTimer = new DispatcherTimer { Interval = TimeSpan.FromMilliseconds(total + 120) };
        _perimeterTimer.Tick += (s, e) =>
        {
            // _perimeterPlaying skips a tick while a flash is still running. The release timer
            // below (total+20 ms, 800 ms by default) clears the flag once the storyboard has had
            // time to finish.
            if (_perimeterPlaying) return;
            _perimeterPlaying = true;
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                var red = new SolidColorBrush(Color.FromRgb(229, 99, 83));
                ShowPerimeterSlideSimultaneous(this, host, thickness: thickness, inset: inset, brush: red,
                    _ignored: true, inMs: inMs, holdMs: holdMs, outMs: outMs,
                    memoId: memoId,
                    bringToFront: false);
                // A new one-shot timer is made for each flash and stops itself on its first tick.
                var release = new DispatcherTimer { Interval = TimeSpan.FromMilliseconds(total + 20) };
                release.Tick += (_, __) => { release.Stop(); _perimeterPlaying = false; };
                release.Start();
            }), DispatcherPriority.Render);
        };
        _perimeterTimer.Start();
        // The handler is removed before it is added, so repeated calls to this method attach it
        // only once and Closed stops the loop exactly once.
        this.Closed -= MemoWindow_Closed_StopPerimeter;
        this.Closed += MemoWindow_Closed_StopPerimeter;
    }

    private void MemoWindow_Closed_StopPerimeter(object? sender, EventArgs e)
    {
        StopPerimeterRepeat();
    }

    public void StopPerimeterRepeat()
    {
        _perimeterTimer?.Stop();
        _perimeterTimer = null;
        _perimeterPlaying = false;
        var host = EffectCanvas;
        if (host != null)
        {
            // The array snapshot lets the loop run while the collection is cleared afterwards.
            // Passing null to BeginAnimation removes the animation so the line drops back to its
            // base value.
            foreach (var li in host.Children.OfType<System.Windows.Shapes.Line>().ToArray())
            {
                // エフェクト生成側がやっているつもりの片付けを“網羅的に”実行
                li.BeginAnimation(UIElement.OpacityProperty, null);
                if (li.RenderTransform is ScaleTransform st)
                {
                    st.BeginAnimation(ScaleTransform.ScaleXProperty, null);
                    st.BeginAnimation(ScaleTransform.ScaleYProperty, null);
                }
            }
            // Collapsing the canvas after clearing it hides the effect layer until the next
            // BeginPerimeterRepeat makes it visible again.
            host.Children.Clear();
            host.Visibility = Visibility.Collapsed;
        }
    }


    // 同時プレイ・回り込み消し・個別遮蔽対応
    public void ShowPerimeterSlideSimultaneous(
        Window window,
        Canvas host,
        double thickness = 3,
        double inset = 0,
        System.Windows.Media.Brush? brush = null,
        bool _ignored = true,
        int inMs = 200,
        int holdMs = 380,
        int outMs = 200,
        long? memoId = null,
        bool bringToFront = false
    )
    {
        // Draws one flash: four lines grow around the host's edges, stay, then shrink and fade.
        // They are removed when the storyboard completes.
        if (host is null) return;
        brush ??= new SolidColorBrush(Color.FromRgb(229, 99, 83));

        // ウインドウ解決
        var win = Window.GetWindow(host);
        if (win is null) return;
        // The window passed in is replaced by the one that actually contains the host.
        // bringToFront then acts on that window.
        if (!ReferenceEquals(window, win)) window = win;

        // UIスレッド客
        if (!host.Dispatcher.CheckAccess())
        {
            // Calls from another thread are re-run synchronously on the host's dispatcher with the
            // same arguments, and this call ends.
            host.Dispatcher.Invoke(() =>
                ShowPerimeterSlideSimultaneous(window, host, thickness, inset, brush, _ignored,
                    inMs, holdMs, outMs, memoId, bringToFront));
            return;
        }

        // 前面表示
        if (bringToFront && window.IsVisible)
        {
            if (window.WindowState == WindowState.Minimized) window.WindowState = WindowState.Normal;
            window.Activate();
        }

        // ピクセル0対策
        host.UpdateLayout();
        // UpdateLayout runs first so the size is measured; if RenderSize is still zero,
        // ActualWidth and ActualHeight are tried, and a zero or negative size draws nothing.
        double w = host.RenderSize.Width;
        double h = host.RenderSize.Height;
        if (w <= 0 || h <= 0)
        {
            w = host.ActualWidth;
            h = host.ActualHeight;
        }

        if (w <= 0 || h <= 0) return;

        // 線の座標
        var half = thickness * 0.5;
        // Lines are inset by half the stroke so the whole stroke stays inside the canvas. Example:
        // thickness 2, inset 0, width 300 gives x from 1 to 299, and the stroke covers 0 to 300.
        var left0 = inset + half;
        var right0 = w - inset - half;
        var top0 = inset + half;
        var bottom0 = h - inset - half;

        // 線生成（Rect使用しない）
        var top = NewLineH(left0, right0, top0, new Point(0, 0.5));
        var right = NewLineV(right0, top0, bottom0, new Point(0.5, 0));
        var bottom = NewLineH(left0, right0, bottom0, new Point(1, 0.5));
        var left = NewLineV(left0, top0, bottom0, new Point(0.5, 1));

        EnableSnap(top);
        EnableSnap(right);
        EnableSnap(bottom);
        EnableSnap(left);

        // 線をCanvasに追加
        host.Children.Add(top);
        host.Children.Add(right);
        host.Children.Add(bottom);
        host.Children.Add(left);

        // ストーリーボード生成（フィルビヘイビアを変更）
        var sb = new Storyboard { FillBehavior = FillBehavior.Stop };
        var inEase = new QuadraticEase { EasingMode = EasingMode.EaseOut };
        var outEase = new QuadraticEase { EasingMode = EasingMode.EaseIn };

        // All four lines fade in together over inMs while they scale up, so the effect plays at
        // once on every side.
        foreach (var ln in new Shape[] { top, right, bottom, left })
        {
            var fa = new DoubleAnimation(0, 1, TimeSpan.FromMilliseconds(inMs));
            Storyboard.SetTarget(fa, ln);
            Storyboard.SetTargetProperty(fa, new PropertyPath(UIElement.OpacityProperty));
            sb.Children.Add(fa);
        }

        // Scale 伸長 (Easing 付き)
        sb.Children.Add(ScaleAnim(top, path: "(UIElement.RenderTransform).(ScaleTransform.ScaleX)", from: 0, to: 1,
            durMs: inMs, startMs: 0, ease: inEase));
        sb.Children.Add(ScaleAnim(right, path: "(UIElement.RenderTransform).(ScaleTransform.ScaleY)", from: 0, to: 1,
            durMs: inMs, startMs: 0, ease: inEase));
        sb.Children.Add(ScaleAnim(bottom, path: "(UIElement.RenderTransform).(ScaleTransform.ScaleX)", from: 0, to: 1,
            durMs: inMs, startMs: 0, ease: inEase));
        sb.Children.Add(ScaleAnim(left, path: "(UIElement.RenderTransform).(ScaleTransform.ScaleY)", from: 0, to: 1,
            durMs: inMs, startMs: 0, ease: inEase));

        // out: start after in+hold
        var outBegin = TimeSpan.FromMilliseconds(inMs + holdMs);
        // The out animations start at inMs+holdMs (580 ms by default) and run for outMs. With
        // FillBehavior.Stop, each animated value returns to its base of opacity 0 and scale 0 when
        // the storyboard ends.
        foreach (var (shape, scaleProp) in new[]
                 {
                     (top, "(UIElement.RenderTransform).(ScaleTransform.ScaleX)"),
                     (right, "(UIElement.RenderTransform).(ScaleTransform.ScaleY)"),
                     (bottom, "(UIElement.RenderTransform).(ScaleTransform.ScaleX)"),
                     (left, "(UIElement.RenderTransform).(ScaleTransform.ScaleY)")
                 })
        {
            // EaseIn on the way out is the reverse of the EaseOut grow, so each line starts
            // retracting slowly and speeds up.
            var sAnim = new DoubleAnimation(1, 0, TimeSpan.FromMilliseconds(outMs))
                { BeginTime = outBegin, EasingFunction = outEase };
            Storyboard.SetTarget(sAnim, shape);
            Storyboard.SetTargetProperty(sAnim, new PropertyPath(scaleProp));
            sb.Children.Add(sAnim);

            // The fade-out shares the same start and length as the shrink, so each line reaches
            // zero length and zero opacity together.
            var fAnim = new DoubleAnimation(1, 0, TimeSpan.FromMilliseconds(outMs)) { BeginTime = outBegin };
            Storyboard.SetTarget(fAnim, shape);
            Storyboard.SetTargetProperty(fAnim, new PropertyPath(UIElement.OpacityProperty));
            sb.Children.Add(fAnim);
        }

        // 完了時に消去
        sb.Completed += (_, __) =>
        {
            // The lines are removed only on completion. StopPerimeterRepeat clears them earlier if
            // the loop is stopped mid-flash.
            host.Children.Remove(top);
            host.Children.Remove(right);
            host.Children.Remove(bottom);
            host.Children.Remove(left);
        };

        // ==== ローカル関数群 ====

        Line NewLineH(double x1, double x2, double y, Point origin)
        {
            // A horizontal line starts fully transparent with ScaleX 0, so it is invisible before
            // the storyboard begins.
            var ln = new Line { X1 = x1, Y1 = y, X2 = x2, Y2 = y };
            ln.Stroke = brush;
            ln.StrokeThickness = thickness;
            ln.Opacity = 0;
            // Vertical lines below use ScaleY 0 instead, because they grow along Y.
            ln.RenderTransform = new ScaleTransform(0, 1);
            ln.RenderTransformOrigin = origin;
            return ln;
        }

        Line NewLineV(double x, double y1, double y2, Point origin)
        {
            var ln = new Line { X1 = x, Y1 = y1, X2 = x, Y2 = y2 };
            ln.Stroke = brush;
            ln.StrokeThickness = thickness;
            ln.Opacity = 0;
            ln.RenderTransform = new ScaleTransform(1, 0);
            ln.RenderTransformOrigin = origin;
            return ln;
        }

        void EnableSnap(Shape s)
        {
            // Aliased edges and device-pixel snapping keep thin strokes sharp instead of blurred
            // across two pixels.
            RenderOptions.SetEdgeMode(s, EdgeMode.Aliased);
            s.SnapsToDevicePixels = true;
        }

        Timeline ScaleAnim(DependencyObject target, string path, double from, double to, int durMs, int startMs,
            IEasingFunction ease)
        {
            // startMs delays the animation within the storyboard. Every grow animation passes 0,
            // so all four start at once.
            var a = new DoubleAnimation(from, to, TimeSpan.FromMilliseconds(durMs))
                { BeginTime = TimeSpan.FromMilliseconds(startMs), EasingFunction = ease };
            Storyboard.SetTarget(a, target);
            Storyboard.SetTargetProperty(a, new PropertyPath(path));
            return a;
        }

// ストーリーボード開始
        sb.Begin();
    }

    #endregion

    #region メモ表示時のタイムセレクター入力処理

    /// <summary>
    /// The getter returns null when the text cannot be parsed. The setter writes "00:00" for null,
    /// so setting null and then reading gives whatever the parser makes of "00:00".
    /// </summary>
    public TimeOnly? TimeSelectorValue
    {
        // DataBaseの値、文字列整形。
        get => TryParseTimeSelectorTime(TimeSelectorTextBox.Text, out var t) ? t : null;
        // "HH:mm" always gives five characters with a colon at index 2, which is the layout the
        // key handlers below rely on.
        set => TimeSelectorTextBox.Text = value?.ToString("HH:mm") ?? "00:00";
    }

    private void TimeSelectorTextBox_PreviewTextInput(object sender, TextCompositionEventArgs e)
    {
        // 数字以外入力不可
        if (!char.IsDigit(e.Text[0]))
        {
            e.Handled = true;
            return;
        }

        // The caret index is read before the text is rebuilt. Each accepted digit overwrites one
        // position instead of inserting, so the length stays at 5.
        var textBox = sender as TextBox;
        var text = textBox!.Text;
        var caretIndex = textBox.CaretIndex;

        // 空データか、5桁以外ならドフォールト値を入れる
        if (text.Length != 5 || !text.Contains(":"))
        {
            // Text that is not five characters or has no colon is replaced by "00:00" before the
            // digit is written.
            text = "00:00";
        }

        // 文字列操作用に配列化する
        char[] chars = text.ToCharArray();
        // nextCaret starts at the current index. At caret 5 (end of text) no branch matches, the
        // digit is dropped, and the text is only re-normalised.
        var nextCaret = caretIndex;

        // 各編集位置に於いての切り替え処理
        // 1文字目を上書き
        if (caretIndex == 0)
        {
            // Caret 0 writes the hour's first digit and moves to 1.
            chars[0] = e.Text[0];
            nextCaret = 1;
        }
        // 2文字目を上書き
        else if (caretIndex == 1)
        {
            chars[1] = e.Text[0];
            // Caret 1 writes the hour's second digit, then skips past the colon to 3, so typing
            // "1230" fills "12:30".
            nextCaret = 3;
        }
        // 分の1文字目を上書き
        else if (caretIndex == 2)
        {
            // Caret 2 sits just before the colon, so the digit goes to the minutes' first place at
            // index 3, the same as caret 3.
            chars[3] = e.Text[0];
            nextCaret = 4;
        }
        // :を超えて入力された場合
        else if (caretIndex == 3)
        {
            chars[3] = e.Text[0];
            nextCaret = 4;
        }
        // 分の2文字目を上書き
        else if (caretIndex == 4)
        {
            // The last minute digit keeps the caret at 4, so further typing keeps overwriting that
            // digit.
            chars[4] = e.Text[0];
            nextCaret = 4;
        }

        // 文字列に戻す
        var newText = new string(chars);

        // 値のバリデーション（0–23時, 0–59分）
        var parts = newText.Split(':');
        // Both halves are parsed as integers and clamped at the top only. Example: typing 9 at
        // caret 0 on "12:30" gives "92:30", which becomes 23:30; typing 7 at caret 3 gives
        // "12:70", which becomes 12:59.
        var hour = int.Parse(parts[0]);
        var minute = int.Parse(parts[1]);

        // The clamp holds the ranges 0-23 and 0-59, because single digits cannot produce negative
        // values.
        if (hour > 23) hour = 23;
        if (minute > 59) minute = 59;

        var normalized = $"{hour:D2}:{minute:D2}";

        //置換文字
        textBox.Text = normalized;
        // The caret is set after Text is replaced, because replacing the text resets the caret
        // position.
        textBox.CaretIndex = nextCaret;

        OnTimeSelectorValueChanged();
        // Marking the event handled stops the TextBox from also inserting the typed character,
        // since the text was already rewritten above.
        e.Handled = true;
    }

    // バックスペース、Deleteキー時の処理
    private void TimeSelectorTextBox_PreviewKeyDown(object sender, KeyEventArgs e)
    {
        // Backspace and Delete zero a digit instead of removing it, which keeps the HH:mm layout.
        // Arrows, Home, End, Tab and Enter pass through, digit keys go on to PreviewTextInput, and
        // every other key is swallowed.
        var textBox = sender as TextBox;
        // バックスペース押下時は一つ手前の文字を０に置き換える
        if (e.Key == Key.Back)
        {
            var caret = textBox!.CaretIndex;
            // Backspace at caret 0, or on text that is not five characters, changes nothing but is
            // still marked handled below.
            if (caret > 0 && textBox.Text.Length == 5)
            {
                char[] chars = textBox.Text.ToCharArray();

                if (caret == 1)
                {
                    chars[0] = '0';
                    textBox.Text = new string(chars);
                    textBox.CaretIndex = 0;
                }
                else if (caret == 2)
                {
                    chars[1] = '0';
                    textBox.Text = new string(chars);
                    textBox.CaretIndex = 1;
                }
                else if (caret == 3)
                {
                    // Caret 3 sits just after the colon, so Backspace skips it, zeroes the hour's
                    // second digit, and moves the caret to 1.
                    chars[1] = '0';
                    textBox.Text = new string(chars);
                    textBox.CaretIndex = 1;
                }
                else if (caret == 4)
                {
                    chars[3] = '0';
                    textBox.Text = new string(chars);
                    textBox.CaretIndex = 3;
                }
                else if (caret == 5)
                {
                    chars[4] = '0';
                    textBox.Text = new string(chars);
                    textBox.CaretIndex = 4;
                }
            }
            // Handled even when nothing changed, so the TextBox's own Backspace never deletes a
            // character.
            e.Handled = true;
            return;
        }

        // Deleteキーで現在桁を0にして次の桁に移動
        if (e.Key == Key.Delete)
        {
            var caret = textBox!.CaretIndex;
            // Delete needs only a five-character text, not a caret above 0. At caret 5 no branch
            // matches and nothing changes.
            if (textBox.Text.Length == 5)
            {
                char[] chars = textBox.Text.ToCharArray();

                if (caret == 0)
                {
                    chars[0] = '0';
                    textBox.Text = new string(chars);
                    textBox.CaretIndex = 1;
                }
                else if (caret == 1)
                {
                    chars[1] = '0';
                    textBox.Text = new string(chars);
                    textBox.CaretIndex = 3;
                }
                else if (caret == 2)
                {
                    // Caret 2 is just before the colon, so Delete zeroes the minutes' first digit
                    // and puts the caret at 3, the same as caret 3 except for the next caret
                    // position.
                    chars[3] = '0';
                    textBox.Text = new string(chars);
                    textBox.CaretIndex = 3;
                }
                else if (caret == 3)
                {
                    chars[3] = '0';
                    textBox.Text = new string(chars);
                    textBox.CaretIndex = 4;
                }
                else if (caret == 4)
                {
                    chars[4] = '0';
                    textBox.Text = new string(chars);
                    textBox.CaretIndex = 4;
                }
            }
            // Handled so the TextBox's own Delete never removes a character and the length stays
            // at 5.
            e.Handled = true;
            return;
        }

        // 左右矢印キー、End/Home は通常動作（ハンドルしない）
        if (e.Key == Key.Left || e.Key == Key.Right || e.Key == Key.End || e.Key == Key.Home || e.Key == Key.Tab || e.Key == Key.Enter)
            // 通常のキー処理を実行させる
            return;

        // '0'～'9' の入力は許可
        if (e.Key >= Key.D0 && e.Key <= Key.D9)
            return;

        // テンキーの入力も許可
        if (e.Key >= Key.NumPad0 && e.Key <= Key.NumPad9)
            return;
        // その他のキーはすべて無効化
        e.Handled = true;
    }

    #endregion
}
