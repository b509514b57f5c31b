namespace Melmeto.Csua.Mac
{
    /// <summary>
    /// Holds extension methods for configuring the host builder.
    /// </summary>
    internal static class HostBuilderExtensions
    {
    }
}
