/*
 * Shows a small clickable check icon that swaps between an unchecked and a checked image on each
 * left-button release. When a paragraph is bound, checking it strikes through that paragraph's
 * text and unchecking clears the decoration. Both bitmaps are static, so every instance shares
 * them.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using System.Windows.Controls;


namespace ezmemo.CustomView;

public class ToggleCheckImage : Image
{
    public bool IsChecked { get; private set; } = false;
    public Paragraph? BoundParagraph { get; set; }

    private static readonly BitmapImage UncheckedImage =
        new BitmapImage(new Uri("pack://application:,,,/assets/icon-check.png"));

    private static readonly BitmapImage CheckedImage =
        new BitmapImage(new Uri("pack://application:,,,/assets/icon-check-on.png"));

    public ToggleCheckImage()
    {
        Source = UncheckedImage;
        Width = 16;
        Height = 16;
        Margin = new Thickness(0, 0, 4, 0);
        Cursor = Cursors.Hand;
        VerticalAlignment = VerticalAlignment.Center;

        MouseLeftButtonUp += (s, e) => Toggle();
    }

    public void Toggle()
    {
        IsChecked = !IsChecked;
        Source = IsChecked ? CheckedImage : UncheckedImage;

        // Without a bound paragraph, only the icon changes.
        if (BoundParagraph != null)
        {
            if (IsChecked)
            {
                ApplyStrikethrough(BoundParagraph);
            }
            else
            {
                RemoveStrikethrough(BoundParagraph);
            }
        }
    }

    private void ApplyStrikethrough(Paragraph para)
    {
        // Only Runs that are direct children of the paragraph change, so text nested inside a
        // Span, Bold or Hyperlink keeps its decoration.
        foreach (var run in para.Inlines.OfType<Run>())
        {
            run.TextDecorations = System.Windows.TextDecorations.Strikethrough;
        }
    }


   private void RemoveStrikethrough(Paragraph para)
    {
        foreach (var run in para.Inlines.OfType<Run>())
        {
            // Null removes every decoration on the run, not only a strikethrough, so an underline
            // is lost too.
            run.TextDecorations = null;
        }
    }
}
