/*
 * Declares opening an IOutlookDatabase for a path.
 */
namespace Melmeto.Csua.Mac.Outlook
{
    internal interface IOutlookDatabaseFactory
    {
        IOutlookDatabase CreateDatabase(string path);
    }
}
