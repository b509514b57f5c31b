/*
 * Declares a synchronous load of the Outlook Hx accounts as a read-only collection.
 */
using System.Collections.Generic;
using Melmeto.Csua.Mac.PropertyList;

namespace Melmeto.Csua.Mac.Outlook
{
    internal interface IOutlookHxAccountLoader
    {
        IReadOnlyCollection<OutlookHxAccount> GetAccounts();
    }
}
