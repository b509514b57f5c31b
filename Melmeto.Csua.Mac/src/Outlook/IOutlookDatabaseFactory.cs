using System.Runtime.CompilerServices;

namespace Melmeto.Csua.Mac.Outlook
{
    /// <summary>
    /// Opens the Outlook database at a given path.
    /// </summary>
    internal interface IOutlookDatabaseFactory
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        IOutlookDatabase CreateDatabase(string path);
    }
}
