/*
 * Shows a memo's images one at a time, starting at the one that was clicked.
 */
using System.Windows;
using ezmemo.Models;

namespace ezmemo.ImageViewer;

/// <summary>
/// The image viewer.
/// </summary>
public partial class ImageViewerWindow : Window
{
    private readonly IList<ImagePreviewItem> _images;
    private int _index;

    /// <summary>
    /// Shows the clicked image, found by its ImageId since callers pass display copies.
    /// </summary>
    public ImageViewerWindow(IList<ImagePreviewItem> images, ImagePreviewItem clicked)
    {
        InitializeComponent();
        _images = images;
        _index = Math.Max(0, images.ToList().FindIndex(image => image.ImageId == clicked.ImageId));
        ShowImage();
    }

    private void ShowImage()
    {
        ViewerImage.Source = _images.Count > 0 ? _images[_index].Source : null;
        PreviousButton.IsEnabled = _index > 0;
        NextButton.IsEnabled = _index < _images.Count - 1;
    }

    private void PreviousButton_Click(object sender, RoutedEventArgs e)
    {
        _index--;
        ShowImage();
    }

    private void NextButton_Click(object sender, RoutedEventArgs e)
    {
        _index++;
        ShowImage();
    }
}
