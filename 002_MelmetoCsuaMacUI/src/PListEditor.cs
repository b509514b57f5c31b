using System;
using System.Runtime.CompilerServices;
using System.Text;
using Melmeto.Csua.Mac.MacMail;

namespace Melmeto.Csua.Mac.UI;

internal sealed partial class PListEditor : IPListEditor
{
    /// <summary>
    /// Passing false omits the byte-order mark, so written files begin directly with their content.
    /// </summary>
    private static readonly Encoding Utf8NoBom = new UTF8Encoding(false);

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void Write(string path, PList plist)
    {
        // The save format comes from the plist's own version.
        Write(path, plist.Document, plist.Version.Format);
    }
}
