namespace Melmeto.Csua.Mac
{
    /// <summary>
    /// Default IProcessFactory implementation.
    /// </summary>
    internal sealed class ProcessFactory : IProcessFactory
    {
    }
}
