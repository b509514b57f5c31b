using System;
using System.Net;
using System.Net.Sockets;

using Newtonsoft.Json;

namespace Melmeto.Csua.Mac.IPC
{
  /// <summary>
  /// Sends to the port given at construction, from its own OS-assigned local port.
  /// </summary>
  internal sealed class EventSender : IDisposable
  {
    private readonly UdpClient _client;
    private readonly int _port;

    public EventSender(int port)
    {
      _port = port;
      // Bind to an OS allocated port
      _client = new UdpClient(new IPEndPoint(IPAddress.Any, 0));
    }

    /// <summary>
    /// Sends the event as one UTF-8 JSON datagram to the port on this machine.
    /// </summary>
    public void Send(SignatureUpdateEvent signatureUpdateEvent)
    {
      byte[] payload = System.Text.Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(signatureUpdateEvent));
      _client.Send(payload, payload.Length, new IPEndPoint(IPAddress.Loopback, _port));
    }

    public void Dispose()
    {
      _client.Dispose();
    }
  }
}
