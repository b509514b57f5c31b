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

        /// <summary>
        /// Two nulls are equal through ReferenceEquals, while a null and a non-null address are
        /// never equal.
        /// </summary>
        public bool Equals(MailAddress x, MailAddress y)
            => ReferenceEquals(x, y)
               || (x is not null && y is not null && string.Equals(x.Address, y.Address, System.StringComparison.OrdinalIgnoreCase));

        /// <summary>
        /// Hashes with the same ordinal ignore-case rule that Equals uses, so equal addresses
        /// always hash alike; null hashes to 0.
        /// </summary>
        public int GetHashCode(MailAddress obj)
            => obj is null ? 0 : System.StringComparer.OrdinalIgnoreCase.GetHashCode(obj.Address);
    }
}
