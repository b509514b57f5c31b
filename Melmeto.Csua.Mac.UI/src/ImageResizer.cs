using AppKit;
using CoreGraphics;
using Foundation;
using System;

namespace Melmeto.Csua.Mac.UI;

/// <summary>
/// Holds no state and is registered as a singleton shared by all consumers.
/// </summary>
internal sealed class ImageResizer : IImageResizer
{
    public ImageResizer()
    {
    }

    /// <summary>
    /// Scales the image to the width and/or height, keeping its aspect ratio where only one is
    /// given, as PNG. False when neither is given, the size is already right, or the bytes hold no image.
    /// </summary>
    public bool TryResizeImage(byte[] source, int? width, int? height, out byte[] resized)
    {
        resized = null;

        if (width is null && height is null)
        {
            return false;
        }

        using var image = new NSImage(NSData.FromArray(source));

        if (!image.IsValid || image.Size.Width <= 0 || image.Size.Height <= 0)
        {
            return false;
        }

        var size = image.Size;
        var targetWidth = width ?? Math.Round(size.Width * height!.Value / size.Height);
        var targetHeight = height ?? Math.Round(size.Height * width!.Value / size.Width);

        if (targetWidth < 1 || targetHeight < 1 || (targetWidth == size.Width && targetHeight == size.Height))
        {
            return false;
        }

        var target = new CGSize(targetWidth, targetHeight);
        using var resizedImage = new NSImage(target);
        resizedImage.LockFocus();
        image.Draw(new CGRect(0, 0, target.Width, target.Height));
        resizedImage.UnlockFocus();

        using var representation = new NSBitmapImageRep(resizedImage.AsTiff());
        resized = representation.RepresentationUsingTypeProperties(NSBitmapImageFileType.Png).ToArray();
        return true;
    }
}
