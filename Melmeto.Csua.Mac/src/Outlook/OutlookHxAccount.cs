/*
 * A Mac Outlook mail address found as an Hx account, with a map from each profile to the
 * signatures written for it; the constructor fixes the client type and starts the map empty.
 */
using System.Collections.Generic;
using Melmeto.Csua.Mac.Download;

namespace Melmeto.Csua.Mac.Outlook {
    internal sealed class OutlookHxAccount : MailClientAddress {
        public OutlookHxAccount() {
            ClientType = ClientType.MacOutlook;
            WrittenSignatures = new Dictionary<OutlookProfile, IReadOnlyCollection<OutlookSignature>>();
        }

        public override ClientType ClientType {
            get;
        }

        public IDictionary<OutlookProfile, IReadOnlyCollection<OutlookSignature>> WrittenSignatures {
            get;
        }
    }
}
