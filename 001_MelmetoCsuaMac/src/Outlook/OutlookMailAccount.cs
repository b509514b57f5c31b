using System.Collections.Generic;
using System.Runtime.CompilerServices;
using Melmeto.Csua.Mac.Download;

namespace Melmeto.Csua.Mac.Outlook {
    /// <summary>
    /// A mail account stored in one profile's database; the record id and relative path locate it
    /// there.
    /// </summary>
    internal sealed class OutlookMailAccount : MailClientAddress {
        /// <summary>
        /// Set through the write-only RecordId property.
        /// </summary>
        private int _recordId;
        private string _relativePath;
        /// <summary>
        /// Set after signatures are written, so the settings writer can choose the defaults from
        /// them.
        /// </summary>
        private IReadOnlyCollection<OutlookSignature> _writtenSignatures;

        public override ClientType ClientType {
            [MethodImpl(MethodImplOptions.NoInlining)] get;
        }

        /// <summary>
        /// Write-only: callers can assign the record id but cannot read it back through this
        /// property.
        /// </summary>
        public int RecordId {
            [MethodImpl(MethodImplOptions.NoInlining)] set {
            }
        }

        public string RelativePath {
            [MethodImpl(MethodImplOptions.NoInlining)] set {
            }
        }

        public IReadOnlyCollection<OutlookSignature> WrittenSignatures {
            [MethodImpl(MethodImplOptions.NoInlining)] set {
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public OutlookMailAccount() {
        }
    }
}
