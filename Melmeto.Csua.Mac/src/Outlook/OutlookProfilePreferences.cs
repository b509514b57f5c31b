/*
 * Holds a profile's default signature choices keyed by mail address; the map starts empty and,
 * having no setter, is only changed in place.
 */
using System.Collections.Generic;
using System.Net.Mail;

namespace Melmeto.Csua.Mac.Outlook {
    public sealed class OutlookProfilePreferences {
        public Dictionary<MailAddress, OutlookDefaultSignatures> DefaultSignatures {
            get;
        }

        public OutlookProfilePreferences() {
            DefaultSignatures = new Dictionary<MailAddress, OutlookDefaultSignatures>();
        }
    }
}
