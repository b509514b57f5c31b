/*
 * A Mac Outlook mail account holding its record id, the path of its data file and the signatures
 * written for it, with the client type fixed to Mac Outlook at construction.
 */
using System.Collections.Generic;
using Melmeto.Csua.Mac.Download;

namespace Melmeto.Csua.Mac.Outlook {
    internal sealed class OutlookMailAccount : MailClientAddress {
        private int _recordId;
        private string _relativePath;
        /// <summary>
        /// Stays null until a caller assigns it, so readers of WrittenSignatures must allow for
        /// null.
        /// </summary>
        private IReadOnlyCollection<OutlookSignature> _writtenSignatures;

        public override ClientType ClientType {
            get;
        }

        public int RecordId {
            set {
                _recordId = value;
            }
        }

        /// <summary>
        /// The account's data file, relative to the profile's data folder.
        /// </summary>
        public string RelativePath {
            get => _relativePath;
            set {
                _relativePath = value;
            }
        }

        public IReadOnlyCollection<OutlookSignature> WrittenSignatures {
            get => _writtenSignatures;
            set {
                _writtenSignatures = value;
            }
        }

        public OutlookMailAccount() {
            ClientType = ClientType.MacOutlook;
        }
    }
}
