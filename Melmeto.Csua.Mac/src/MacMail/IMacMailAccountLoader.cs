using System.Collections.Generic;
using System.Runtime.CompilerServices;
using Melmeto.Csua.Mac.PropertyList;

namespace Melmeto.Csua.Mac.MacMail
{
    /// <summary>
    /// Loads the accounts configured in Apple Mail.
    /// </summary>
    internal interface IMacMailAccountLoader
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        IReadOnlyCollection<MacMailAccount> GetAccounts();
    }
}
