/*
 * Small shared helpers of the memo window: password hashing, the title shown on a locked memo,
 * colour text and bitmaps made from stored image bytes.
 */
using System.IO;
using System.Security.Cryptography;
using System.Text;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace ezmemo.Common;

/// <summary>
/// Shared helpers.
/// </summary>
public static class Utils
{
    /// <summary>
    /// The SHA-256 hash of the UTF-8 bytes of the text, as lower-case hex.
    /// </summary>
    public static string HashPassword(string text)
    {
        return Convert.ToHexString(SHA256.HashData(Encoding.UTF8.GetBytes(text))).ToLowerInvariant();
    }

    /// <summary>
    /// The title when it isn't blank, else the first non-blank line of the text.
    /// </summary>
    public static string MakeLockTitle(string? title, string? contentText)
    {
        if (!string.IsNullOrWhiteSpace(title))
            return title;

        return (contentText ?? "").Split('\n').Select(line => line.Trim()).FirstOrDefault(line => line.Length > 0) ?? "";
    }

    /// <summary>
    /// The colour as "#RRGGBB", which ColorConverter reads back.
    /// </summary>
    public static string ColorToText(Color color)
    {
        return $"#{color.R:X2}{color.G:X2}{color.B:X2}";
    }

    /// <summary>
    /// A frozen bitmap of the image bytes, or null when they are empty or not an image.
    /// </summary>
    public static BitmapImage? CreateBitmapFromBytes(byte[]? bytes)
    {
        if (bytes == null || bytes.Length == 0)
            return null;

        try
        {
            using var stream = new MemoryStream(bytes);
            var bitmap = new BitmapImage();
            bitmap.BeginInit();
            bitmap.CacheOption = BitmapCacheOption.OnLoad;
            bitmap.StreamSource = stream;
            bitmap.EndInit();
            bitmap.Freeze();
            return bitmap;
        }
        catch (Exception)
        {
            return null;
        }
    }
}
