using System;
using System.Runtime.CompilerServices;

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
      [MethodImpl(MethodImplOptions.NoInlining)]
      get;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private NullScope()
    {
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void Dispose()
    {
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    static NullScope()
    {
      Instance = new NullScope();
    }
  }
}
