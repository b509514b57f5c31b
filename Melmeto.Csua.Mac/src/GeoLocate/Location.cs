namespace Melmeto.Csua.Mac.GeoLocate
{
  /// <summary>
  /// Pairs a domain with its service endpoint. Both values are stored exactly as given.
  /// </summary>
  internal sealed class Location
  {
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public Location(string domain, string endpoint)
    {
      Domain = domain;
      Endpoint = endpoint;
    }

    public string Domain
    {
      [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
      get;
    }

    public string Endpoint
    {
      [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
      get;
    }
  }
}
