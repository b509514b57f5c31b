using System.Collections.Generic;
using System.Runtime.CompilerServices;
using Melmeto.Csua.Mac.PropertyList;

namespace Melmeto.Csua.Mac.Outlook
{
    /// <summary>
    /// Loads Outlook Hx accounts.
    /// </summary>
    internal interface IOutlookHxAccountLoader
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        IReadOnlyCollection<OutlookHxAccount> GetAccounts();
    }
}
