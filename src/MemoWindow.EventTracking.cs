/*
 * Counts how often each memo event happens, keyed by event type and an optional subtype. It also
 * holds two window helpers. One fades out the save-status text when its timer fires. The other
 * clears bold, italic and text decorations at the caret so that the next typed text starts plain.
 */
using ezmemo;
using ezmemo.CustomView;
using ezmemo.Enums;
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SQLite;
using System.IO.Pipes;
using System.Linq;
using System.Linq.Expressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Markup;
using System.Windows.Media.Animation;
using System.Windows.Media.Effects;
using System.Windows.Threading;
using CommunityToolkit.Mvvm.Input;

namespace ezmemo
{
    /// <summary>
    /// MemoWindow.xaml에 대한 상호 작용 논리
    /// </summary>
    public partial class MemoWindow : Window
    {
        #region 이벤트 콜 로깅
        /// <summary>
        /// Keeps an in-memory tally of event calls. Nothing in this class stores the counts
        /// anywhere else or sends them.
        /// </summary>
        private class MemoEventTracker
        {
            /// <summary>
            /// A null subtype is a key of its own, so (X, null) and (X, Y) are counted separately.
            /// </summary>
            private Dictionary<(EventCallNameEnum eventType, SubTypeEnum? subType), int> _counts = new();

            public void Track(EventCallNameEnum eventType, SubTypeEnum? subType = null)
            {
                var key = (eventType, subType);

                // The first call for a key stores 1 and each later call adds one. For example,
                // three calls to Track(image_removed) leave that key at 3.
                if (_counts.ContainsKey(key))
                    _counts[key]++;
                else
                    _counts[key] = 1;
            }

            public Dictionary<(EventCallNameEnum, SubTypeEnum?), int> GetAll()
            {
                // Returns the live dictionary rather than a copy. A caller that keeps the
                // reference sees later increments, and sees it emptied by Reset.
                return _counts;
            }

            public void Reset()
            {
                _counts.Clear();
            }
        }
        #endregion


        private void SaveStatusTimer_Tick(object s, EventArgs e)
        {
            // Stopping the timer first makes each start of the timer produce a single fade.
            saveStatusTimer.Stop();

            // Fades opacity from 1 to 0 over 500 ms. Visibility is collapsed only in Completed, so
            // the text keeps its layout space while it fades.
            var fadeOut = new DoubleAnimation(1, 0, TimeSpan.FromMilliseconds(500));
            fadeOut.Completed += (s, e) =>
            {
                SaveStatusText.Visibility = Visibility.Collapsed;
            };
            SaveStatusText.BeginAnimation(OpacityProperty, fadeOut);

        }
        private void ResetCaretFormatting()
        {
            TextPointer caret = MemoContent.CaretPosition;
            Paragraph? paragraph = caret.Paragraph;

            // Collapsing the selection to an empty range at the caret makes the calls below set
            // formatting for text typed next, not reformat existing text.
            MemoContent.Selection.Select(caret, caret);

            // 서식 초기화
            MemoContent.Selection.ApplyPropertyValue(TextElement.FontWeightProperty, FontWeights.Normal);
            MemoContent.Selection.ApplyPropertyValue(TextElement.FontStyleProperty, FontStyles.Normal);
            // Passing null clears any underline or strikethrough at the caret.
            MemoContent.Selection.ApplyPropertyValue(Inline.TextDecorationsProperty, null);
        }
    }
}
