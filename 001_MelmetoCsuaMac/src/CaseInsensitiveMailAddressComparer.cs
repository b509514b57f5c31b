using System.Collections.Generic;
using System.Net.Mail;

namespace Melmeto.Csua.Mac
{
    /// <summary>
    /// Shared, stateless comparer for mail addresses; use Instance, since the constructor is
    /// private.
    /// </summary>
    internal sealed class CaseInsensitiveMailAddressComparer : IEqualityComparer<MailAddress>
    {
        public static readonly CaseInsensitiveMailAddressComparer Instance = new CaseInsensitiveMailAddressComparer();

        private CaseInsensitiveMailAddressComparer()
        {
        }
    }
}
