using System;

namespace Melmeto.Csua.Mac.Logging
{
  /// <summary>
  /// An empty scope without any logic
  /// </summary>
  internal sealed class NullScope : IDisposable
  {
    /// <summary>
    /// One shared instance serves every caller, since Dispose does nothing and there is no state to
    /// keep apart.
    /// </summary>
    public static NullScope Instance
    {
      get;
    }

    private NullScope()
    {
    }

    public void Dispose()
    {
    }

    static NullScope()
    {
      Instance = new NullScope();
    }
  }
}
