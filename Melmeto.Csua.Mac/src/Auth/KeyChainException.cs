/*
 * Wraps a Keychain status code in an exception whose message comes from the system. GetMessage
 * asks Security for the status text and copies it into a .NET string. When no text comes back, it
 * builds a message from the numeric code instead.
 */
namespace Melmeto.Csua.Mac.Auth
{
    using System;

    [Serializable]
    public sealed class KeyChainException : Exception
    {
        /// <summary>
        /// Kept so callers can branch on the code itself rather than parse the message.
        /// </summary>
        private readonly SecStatusCode _status;

        public KeyChainException(SecStatusCode status) : base(GetMessage(status))
        {
            _status = status;
        }

        /// <summary>
        /// The system's text for the status, copied out of the CFString it returns.
        /// </summary>
        private static string GetMessage(SecStatusCode status)
        {
            // A zero handle means no CFString was returned, so there is nothing to read or
            // release.
            var cfString = Native.SecCopyErrorMessageString(status, 0);

            if (cfString == 0)
            {
                return $"Keychain error {(int)status}";
            }

            try
            {
                var length = Native.CFStringGetLength(cfString);
                // The CFString length counts UTF-16 units of two bytes each, so five characters
                // need ten bytes.
                var buffer = new byte[length * 2];
                Native.CFStringGetCharacters(cfString, new CFRange { Location = 0, Length = length }, buffer);
                // Encoding.Unicode is UTF-16 little-endian, which matches the units copied in.
                return System.Text.Encoding.Unicode.GetString(buffer);
            }
            finally
            {
                // The handle came from a Copy function, so it is released here even if reading it
                // fails.
                Native.CFRelease(cfString);
            }
        }

        public SecStatusCode Status => _status;
    }
}
