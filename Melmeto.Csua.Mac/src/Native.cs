/*
 * Declares the P/Invoke entry points for keychain generic-password items, unified logging, and
 * CoreFoundation release and string reads. The keychain and logging calls go to a helper library
 * loaded by name, and the rest go straight to system frameworks or libSystem. Values passed as
 * nint are native CoreFoundation or os_log handles.
 */
using System.Runtime.InteropServices;
using Melmeto.Csua.Mac.Auth;

namespace Melmeto.Csua.Mac
{
    static class Native
    {
        /// <summary>
        /// Resolved by name through the runtime's native library probing, unlike the frameworks
        /// below, which use absolute system paths.
        /// </summary>
        private const string LibMelmeto = "Melmeto.Csua.Mac.Native";

        private const string LibCoreFoundation = "/System/Library/Frameworks/CoreFoundation.framework/CoreFoundation";
        private const string LibFoundation = "/System/Library/Frameworks/Foundation.framework/Foundation";
        private const string LibSecurity = "/System/Library/Frameworks/Security.framework/Security";
        /// <summary>
        /// Resolves to libSystem, which exports os_log_create.
        /// </summary>
        private const string LibSystem = "System";

        /// <summary>
        /// Drops one ownership reference to a CoreFoundation object, such as the string returned by
        /// SecCopyErrorMessageString.
        /// </summary>
        [DllImport(LibFoundation, CallingConvention = CallingConvention.Cdecl)]
        public static extern void CFRelease(nint cf);

        /// <summary>
        /// Any OSStatus can come back, so the result may hold a value that none of the named
        /// SecStatusCode members covers.
        /// </summary>
        [DllImport(LibMelmeto, CallingConvention = CallingConvention.Cdecl)]
        public static extern SecStatusCode DeleteGenericPassword(byte[] service,
            int serviceLength,
            byte[] account,
            int accountLength);

        /// <summary>
        /// Copies a CFData handle's bytes into dest, whose size is passed as destLength.
        /// </summary>
        [DllImport(LibMelmeto, CallingConvention = CallingConvention.Cdecl)]
        public static extern void GetCFDataBytes(nint source, byte[] dest, int destLength);

        /// <summary>
        /// On success cfData holds a CFData handle and dataLength its size in bytes, which is the
        /// size to allocate for GetCFDataBytes.
        /// </summary>
        [DllImport(LibMelmeto, CallingConvention = CallingConvention.Cdecl)]
        public static extern SecStatusCode GetGenericPassword(byte[] service, int serviceLength, byte[] account,
            int accountLength, out nint cfData, out int dataLength);

        /// <summary>
        /// Creates an os_log handle for a subsystem and category; the handle is passed to
        /// OsLogTypeEnabled and OsLogWithType.
        /// </summary>
        [DllImport(LibSystem, CallingConvention = CallingConvention.Cdecl)]
        public static extern nint os_log_create(string subsystem, string category);
        
        /// <summary>
        /// type takes an os_log_type_t byte, which is what OsLogLevel values are.
        /// </summary>
        [DllImport(LibMelmeto, CallingConvention = CallingConvention.Cdecl)]
        public static extern bool OsLogTypeEnabled(nint oslog, byte type);

        /// <summary>
        /// message is passed as a raw pointer, so the caller marshals the text, not this
        /// declaration.
        /// </summary>
        [DllImport(LibMelmeto, CallingConvention = CallingConvention.Cdecl)]
        public static extern void OsLogWithType(nint log, byte type, nint message);
      
        /// <summary>
        /// Returns a CFString under the Copy rule: the caller owns it and releases it with
        /// CFRelease; reserved is passed as zero.
        /// </summary>
        [DllImport(LibSecurity, CallingConvention = CallingConvention.Cdecl)]
        public static extern nint SecCopyErrorMessageString(SecStatusCode status, nint reserved);

        [DllImport(LibMelmeto, CallingConvention = CallingConvention.Cdecl)]
        public static extern SecStatusCode SetGenericPassword(byte[] service,
            int serviceLength,
            byte[] account,
            int accountLength,
            byte[] data,
            int dataLength,
            bool isPublic);

        /// <summary>
        /// Writes UTF-16 code units of two bytes each, so buffer needs twice the range length; a
        /// 10-character range needs 20 bytes.
        /// </summary>
        [DllImport(LibCoreFoundation, CallingConvention = CallingConvention.Cdecl)]
        public static extern void CFStringGetCharacters(nint str, CFRange range, byte[] buffer);

        /// <summary>
        /// Gives the length in UTF-16 code units, the same unit that CFStringGetCharacters ranges
        /// use.
        /// </summary>
        [DllImport(LibCoreFoundation, CallingConvention = CallingConvention.Cdecl)]
        public static extern int CFStringGetLength(nint str);
    }
}
