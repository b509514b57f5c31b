/*
 * Wraps a mail address for the Mac clients, fixing its client type once at construction and
 * carrying the Mail signatures written for it.
 */
using System;
using System.Collections.Generic;
using Melmeto.Csua.Mac.Download;

namespace Melmeto.Csua.Mac.MacMail
{
    internal sealed class MacMailAddress : MailClientAddress
    {
        private readonly ClientType _clientType;
        /// <summary>
        /// Null until the setter is first called; the setter refuses null, so once assigned it
        /// never goes back to null.
        /// </summary>
        private IReadOnlyCollection<MacMailSignature> _writtenSignatures;

        public MacMailAddress(System.Net.Mail.MailAddress address) : base(address)
        {
            // Addresses that start with OutlookHx, compared case-sensitively, count as Mac Outlook;
            // every other address counts as Apple Mail.
            _clientType = address.Address.StartsWith("OutlookHx", StringComparison.Ordinal)
                ? ClientType.MacOutlook
                : ClientType.MacMail;
        }

        public override ClientType ClientType => _clientType;

        public IReadOnlyCollection<MacMailSignature> WrittenSignatures
        {
            get => _writtenSignatures;
            set => _writtenSignatures = value ?? throw new ArgumentNullException(nameof(value));
        }
    }
}
