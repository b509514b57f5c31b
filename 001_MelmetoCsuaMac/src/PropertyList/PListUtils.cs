namespace Melmeto.Csua.Mac.PropertyList
{
    /// <summary>
    /// Helper methods for property lists.
    /// </summary>
    internal static class PListUtils
    {
    }
}
