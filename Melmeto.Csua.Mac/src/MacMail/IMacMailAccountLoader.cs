/*
 * Declares a synchronous load of the Mail accounts as a read-only collection.
 */
using System.Collections.Generic;
using Melmeto.Csua.Mac.PropertyList;

namespace Melmeto.Csua.Mac.MacMail
{
    internal interface IMacMailAccountLoader
    {
        IReadOnlyCollection<MacMailAccount> GetAccounts();
    }
}
