using AppKit;
using CoreGraphics;
using Foundation;
using System.Runtime.CompilerServices;

namespace Melmeto.Csua.Mac.UI;

/// <summary>
/// Holds no state and is registered as a singleton shared by all consumers.
/// </summary>
internal sealed class ImageResizer : IImageResizer
{
    [MethodImpl(MethodImplOptions.NoInlining)]
    public ImageResizer()
    {
    }
}
