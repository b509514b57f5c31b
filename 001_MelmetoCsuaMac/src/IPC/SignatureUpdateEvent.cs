namespace Melmeto.Csua.Mac.IPC
{
  /// <summary>
  /// The properties are write-only so that Json.NET can fill them when a received datagram is
  /// deserialized.
  /// </summary>
  public sealed class SignatureUpdateEvent
  {
    private string _error;
    private bool _success;

    public string Error
    {
      [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
      set
      {
        _error = value;
      }
    }

    public bool Success
    {
      [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
      set
      {
        _success = value;
      }
    }
  }
}
