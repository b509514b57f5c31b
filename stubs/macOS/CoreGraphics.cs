// Stand-in, on Linux, for the macOS CoreGraphics geometry types that the app calls.
namespace CoreGraphics
{
    public readonly record struct CGSize(double Width, double Height);

    public readonly record struct CGRect(double X, double Y, double Width, double Height);
}
