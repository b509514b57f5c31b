using System;
using System.Data.Common;
using System.IO;

namespace Melmeto.Csua.Mac.MacMail
{
    using PropertyList;

    /// <summary>
    /// Resolves Apple Mail files under the user's Library folder.
    /// </summary>
    internal sealed class MacMailPaths : IMacMailPaths
    {
        private readonly IPListEditor _pListEditor;
        private readonly string _userLibrary;

        public MacMailPaths(IPListEditor pListEditor) : this(pListEditor, "")
        {
        }

        internal MacMailPaths(IPListEditor pListEditor, string userLibraryPathOverride)
        {
            _pListEditor = pListEditor;

            // A null or empty override falls back to $HOME/Library/. If HOME is unset, this
            // becomes the relative path /Library/.
            _userLibrary = userLibraryPathOverride is { Length: > 0 }
                ? userLibraryPathOverride
                : $"{Environment.GetEnvironmentVariable("HOME")}/Library/";
        }

        /// <summary>
        /// Access means only that the Library directory exists; permissions are not checked.
        /// </summary>
        public bool HasAccess => Directory.Exists(_userLibrary);
    }
}
