/*
 * Turns native icon handles into WinUI BitmapImages. Each icon is drawn onto a transparent 32-bit
 * ARGB bitmap, encoded as PNG, and loaded through an in-memory random-access stream. ConvertIcon
 * keeps a per-instance cache keyed by handle, and Main is one shared instance. Any failure along
 * the way comes back as null rather than an exception.
 */
using System.Drawing;
using System.Drawing.Imaging;
using System.Drawing.Drawing2D;
using System.IO;
using Microsoft.UI.Xaml.Media.Imaging;
using Windows.Storage.Streams;

namespace ThunderboltShare.View;

public class IconConverter
{
    /// <summary>
    /// Only successful conversions are stored, so a handle that failed is tried again on its next
    /// request.
    /// </summary>
    private Dictionary<nint, BitmapImage> m_IconToBitmaps = [];

    public static IconConverter Main { get; set; } = new IconConverter();

    public IconConverter()
    {
    }

    public BitmapImage? ConvertIcon(nint hIcon)
    {
        if (m_IconToBitmaps.ContainsKey(hIcon))
        {
            return m_IconToBitmaps[hIcon];
        }

        // No size is passed, so cached images keep the icon's own dimensions.
        var converted = ConvertHIconWithTransparency(hIcon);
        if (converted != null)
        {
            m_IconToBitmaps[hIcon] = converted;
        }

        return converted;
    }

    public static BitmapImage? ConvertBitmapToBitmapImage(Bitmap bitmap, ImageFormat? format = null)
    {
        // Png is the default, given it has transparency support.
        format ??= ImageFormat.Png;

        try
        {
            using var memoryStream = new MemoryStream();
            bitmap.Save(memoryStream, format);
            memoryStream.Seek(0, SeekOrigin.Begin);

            // BitmapImage.SetSource takes a random-access stream, so the encoded bytes are copied
            // out of the managed stream into one.
            var stream = new InMemoryRandomAccessStream();
            using var writer = new DataWriter(stream.GetOutputStreamAt(0));
            writer.WriteBytes(memoryStream.ToArray());
            // This blocks until the bytes are committed; the stream is then rewound so SetSource
            // reads from its first byte.
            writer.StoreAsync().GetAwaiter().GetResult();
            writer.FlushAsync().GetAwaiter().GetResult();

            var result = new BitmapImage();
            stream.Seek(0);
            result.SetSource(stream);

            return result;
        }
        catch (Exception)
        {
            return null;
        }
    }

    public static BitmapImage? ConvertHIconWithTransparency(IntPtr hIcon, Size? size = null)
    {
        if (hIcon == IntPtr.Zero)
        {
            return null;
        }

        try
        {
            using var icon = Icon.FromHandle(hIcon);

            // A requested size of 20x20 gives a 20x20 canvas, and the icon is stretched with
            // bicubic filtering into the rectangle (0,0,20,20).
            if (size != null)
            {
                // Annoyingly, we need to resize these ourselves, because if we send large icons (e.g. 16x16, 32x32) with restricted sizes (e.g. app icon sizes of 20x20)
                // to WinUI, we get weird scaling artifacts if the specified size isn't exactly default * float scaling, i.e. you can't control how it scales it
                using var bmp = new Bitmap(size.Value.Width, size.Value.Height, PixelFormat.Format32bppArgb);

                using (var g = Graphics.FromImage(bmp))
                {
                    g.InterpolationMode = InterpolationMode.HighQualityBicubic;
                    g.SmoothingMode = SmoothingMode.HighQuality;
                    g.Clear(Color.Transparent);
                    g.DrawIcon(icon, new Rectangle(0, 0, size.Value.Width, size.Value.Height));
                }

                return ConvertBitmapToBitmapImage(bmp);
            }
            else
            {
                using var bmp = new Bitmap(icon.Width, icon.Height, PixelFormat.Format32bppArgb);

                using (var g = Graphics.FromImage(bmp))
                {
                    // Clearing to transparent keeps the pixels the icon does not cover see-through
                    // in the PNG.
                    g.Clear(Color.Transparent);
                    g.DrawIcon(icon, 0, 0);
                }

                return ConvertBitmapToBitmapImage(bmp);
            }
        }
        catch (Exception)
        {
            return null;
        }
    }
}
