// Stand-in, on Linux, for the macOS AppKit bindings that the app calls. The application runs its
// delegate as the main storyboard would and quits on SIGINT or SIGTERM; images hand on to SkiaSharp.
using System;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Threading;
using CoreGraphics;
using Foundation;
using SkiaSharp;

namespace AppKit
{
    public static class NSApplication
    {
        public static void Init()
        {
        }

        /// <summary>
        /// Creates the entry assembly's registered AppDelegate, tells it that launching has
        /// finished, waits until the process is asked to quit, then tells it that it terminates.
        /// </summary>
        public static void Main(string[] args)
        {
            var delegateType = Assembly.GetEntryAssembly()!.GetTypes()
                .First(type => typeof(NSApplicationDelegate).IsAssignableFrom(type)
                               && type.GetCustomAttribute<RegisterAttribute>()?.Name == "AppDelegate");
            var applicationDelegate = (NSApplicationDelegate)Activator.CreateInstance(delegateType)!;

            using var quit = new ManualResetEventSlim();
            void Quit(PosixSignalContext context)
            {
                context.Cancel = true;
                quit.Set();
            }

            using var interrupt = PosixSignalRegistration.Create(PosixSignal.SIGINT, Quit);
            using var terminate = PosixSignalRegistration.Create(PosixSignal.SIGTERM, Quit);

            applicationDelegate.DidFinishLaunching(new NSNotification("NSApplicationDidFinishLaunchingNotification"));
            quit.Wait();
            applicationDelegate.WillTerminate(new NSNotification("NSApplicationWillTerminateNotification"));
        }
    }

    public abstract class NSApplicationDelegate : NSObject
    {
        public virtual void DidFinishLaunching(NSNotification notification)
        {
        }

        public virtual void WillTerminate(NSNotification notification)
        {
        }
    }

    /// <summary>
    /// A bitmap image. Drawing goes into the image whose focus is locked.
    /// </summary>
    public sealed class NSImage : NSObject
    {
        [ThreadStatic]
        private static NSImage _focused;

        private readonly SKBitmap _bitmap;

        public NSImage(NSData data) => _bitmap = SKBitmap.Decode(data.ToArray());

        public NSImage(CGSize size) => _bitmap = new SKBitmap((int)Math.Round(size.Width), (int)Math.Round(size.Height));

        /// <summary>
        /// False when the data held no image that could be decoded.
        /// </summary>
        public bool IsValid => _bitmap is not null;

        public CGSize Size => new(_bitmap.Width, _bitmap.Height);

        public void LockFocus() => _focused = this;

        public void UnlockFocus() => _focused = null;

        /// <summary>
        /// Draws the whole image, scaled, into the rectangle of the focused image.
        /// </summary>
        public void Draw(CGRect rect)
        {
            using var canvas = new SKCanvas(_focused._bitmap);
            using var image = SKImage.FromBitmap(_bitmap);
            canvas.DrawImage(image, new SKRect((float)rect.X, (float)rect.Y, (float)(rect.X + rect.Width), (float)(rect.Y + rect.Height)),
                new SKSamplingOptions(SKCubicResampler.Mitchell));
        }

        /// <summary>
        /// The image as lossless data that NSBitmapImageRep reads; PNG here, as SkiaSharp writes no TIFF.
        /// </summary>
        public NSData AsTiff() => NSData.FromArray(_bitmap.Encode(SKEncodedImageFormat.Png, 100).ToArray());

        public override void Dispose() => _bitmap?.Dispose();
    }

    public enum NSBitmapImageFileType : ulong
    {
        Png = 4,
    }

    public sealed class NSBitmapImageRep : NSObject
    {
        private readonly SKBitmap _bitmap;

        public NSBitmapImageRep(NSData data) => _bitmap = SKBitmap.Decode(data.ToArray());

        /// <summary>
        /// PNG, the only file type that the app asks for.
        /// </summary>
        public NSData RepresentationUsingTypeProperties(NSBitmapImageFileType fileType)
            => NSData.FromArray(_bitmap.Encode(SKEncodedImageFormat.Png, 90).ToArray());

        public override void Dispose() => _bitmap?.Dispose();
    }
}
