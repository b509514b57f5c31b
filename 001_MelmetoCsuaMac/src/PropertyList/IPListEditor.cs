using System.Runtime.CompilerServices;

namespace Melmeto.Csua.Mac.PropertyList
{
    /// <summary>
    /// Parses, reads and writes property lists.
    /// </summary>
    public interface IPListEditor
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        PList Parse(byte[] bytes);

        [MethodImpl(MethodImplOptions.NoInlining)]
        PList Read(string path);

        [MethodImpl(MethodImplOptions.NoInlining)]
        void Write(string path, PList plist);
    }
}
