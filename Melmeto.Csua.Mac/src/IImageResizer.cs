/*
 * Declares a try-pattern resize of image bytes in which either target dimension may be null.
 */
namespace Melmeto.Csua.Mac
{
    public interface IImageResizer
    {
        bool TryResizeImage(byte[] source, int? width, int? height, out byte[] resized);
    }
}
