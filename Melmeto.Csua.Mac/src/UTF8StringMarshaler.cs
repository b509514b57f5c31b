using System;
using System.Runtime.InteropServices;

namespace Melmeto.Csua.Mac
{
    /// <summary>
    /// Holds a string as a NUL-terminated UTF-8 copy in unmanaged memory until disposed.
    /// </summary>
    internal sealed class UTF8StringMarshaler : IDisposable
    {
        private nint _pointer;

        public UTF8StringMarshaler(string value)
        {
            _pointer = Marshal.StringToCoTaskMemUTF8(value);
        }

        public nint GetNativePointer() => _pointer;

        public void Dispose()
        {
            Marshal.FreeCoTaskMem(_pointer);
            _pointer = 0;
        }
    }
}
