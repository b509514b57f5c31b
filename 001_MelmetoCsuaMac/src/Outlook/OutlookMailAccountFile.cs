using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Security.Cryptography;
using System.Text;
using Newtonsoft.Json;
using static System.Text.Encoding;

namespace Melmeto.Csua.Mac.Outlook {
    /// <summary>
    /// In-memory copy of one account's settings file: a header plus tagged property and version
    /// byte blocks, written back by Save.
    /// </summary>
    internal sealed class OutlookMailAccountFile {
        private readonly string _absolutePath;
        private readonly byte[] _header;
        private readonly Dictionary<Tag, byte[]> _properties;
        private readonly ITime _time;
        /// <summary>
        /// The version is kept apart from the per-tag versions in _versions.
        /// </summary>
        private readonly long _version;
        private readonly Dictionary<Tag, byte[]> _versions;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public OutlookMailAccountFile(string absolutePath, ITime time) {
        }

        /// <summary>
        /// Null is passed through to SetIntProperty unchanged, so the setter forwards unset values
        /// as well as numbers.
        /// </summary>
        public int? DefaultNew {
            [MethodImpl(MethodImplOptions.NoInlining)] set => SetIntProperty(Tag.DefaultNew, value);
        }

        /// <summary>
        /// The same value covers both replies and forwards.
        /// </summary>
        public int? DefaultReply {
            [MethodImpl(MethodImplOptions.NoInlining)] set => SetIntProperty(Tag.DefaultReply, value);
        }

        /// <summary>
        /// Nothing is written to disk until Save is called; setting properties alone changes only
        /// memory.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Save() {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void SetIntProperty(Tag tag, int? value) {
        }
    }
}
