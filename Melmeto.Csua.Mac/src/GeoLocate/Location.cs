/*
 * Immutable pair of a domain string and an endpoint string, stored as given.
 */
namespace Melmeto.Csua.Mac.GeoLocate
{
  internal sealed class Location
  {
    public Location(string domain, string endpoint)
    {
      Domain = domain;
      Endpoint = endpoint;
    }

    public string Domain
    {
      get;
    }

    public string Endpoint
    {
      get;
    }
  }
}
