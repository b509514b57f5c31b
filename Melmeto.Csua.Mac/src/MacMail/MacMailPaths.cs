/*
 * Builds the paths of Apple Mail's files under a user Library folder, which is $HOME/Library/
 * unless a non-empty override is passed. Every path is composed on demand; only HasAccess,
 * GetSignaturePaths and GetSignaturesDirectory look at the disk.
 */
using System;
using System.Data.Common;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Melmeto.Csua.Mac.MacMail
{
    using PropertyList;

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

            // A null override and an empty one both fall back to HOME, since the pattern needs a
            // string whose length is above zero.
            _userLibrary = userLibraryPathOverride is { Length: > 0 }
                ? userLibraryPathOverride
                : $"{Environment.GetEnvironmentVariable("HOME")}/Library/";
        }

        public bool HasAccess => Directory.Exists(_userLibrary);

        public string GetAccountsDatabasePath() => Path.Combine(_userLibrary, "Accounts", "Accounts4.sqlite");

        public string GetPreferencesPlistFile()
            => Path.Combine(_userLibrary, "Containers", "com.apple.mail", "Data", "Library", "Preferences", "com.apple.mail.plist");

        /// <summary>
        /// The signatures folder of the newest Mail data version (V10 over V9); null when Mail has none.
        /// </summary>
        public string GetSignaturesDirectory() => GetSignaturePaths().LastOrDefault();

        /// <summary>
        /// Ordered by Mail data version, oldest first.
        /// </summary>
        public IReadOnlyCollection<string> GetSignaturePaths()
        {
            var mailPath = Path.Combine(_userLibrary, "Mail");

            if (!Directory.Exists(mailPath))
            {
                return Array.Empty<string>();
            }

            // Version folders are sorted by number, not by name: V2, V10 and V9 come out as V2,
            // V9, V10, while names such as V or Vx fail TryParse and are skipped. Versions without
            // a MailData/Signatures folder are dropped after sorting.
            return Directory.GetDirectories(mailPath, "V*")
                .Where(path => int.TryParse(Path.GetFileName(path).Substring(1), out _))
                .OrderBy(path => int.Parse(Path.GetFileName(path).Substring(1)))
                .Select(path => Path.Combine(path, "MailData", "Signatures"))
                .Where(Directory.Exists)
                .ToList();
        }
    }
}
