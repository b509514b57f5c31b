namespace Melmeto.Csua.Mac.IPC
{
  /// <summary>
  /// Json.NET fills the properties when a received datagram is deserialized, and reads them when
  /// one is sent.
  /// </summary>
  public sealed class SignatureUpdateEvent
  {
    private string _error;
    private bool _success;

    public string Error
    {
      get => _error;
      set
      {
        _error = value;
      }
    }

    public bool Success
    {
      get => _success;
      set
      {
        _success = value;
      }
    }
  }
}
