using System;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;

using Newtonsoft.Json;
using IPGlobalProperties = System.Net.NetworkInformation.IPGlobalProperties;

namespace Melmeto.Csua.Mac.IPC
{
  /// <summary>
  /// Each Receive call waits for one JSON event datagram. A sender must target Port to reach it.
  /// </summary>
  public sealed class EventReceiver : IDisposable
  {
    private readonly UdpClient _client;
    private Task<UdpReceiveResult> _pendingReceive;

    public EventReceiver()
    {
      // Bind to an OS allocated port
      _client = new UdpClient(new IPEndPoint(IPAddress.Any, 0));
    }

    /// <summary>
    /// The bind asked for port 0, so this reports the port the OS actually assigned.
    /// </summary>
    public int Port
    {
      get => ((IPEndPoint)_client.Client.LocalEndPoint).Port;
    }

    public async Task<SignatureUpdateEvent> Receive(TimeSpan receiveTimeout)
    {
      Task<UdpReceiveResult> receiveTask = _pendingReceive ?? _client.ReceiveAsync();
      _pendingReceive = null;

      // The receive races a delay. The result is awaited only when the datagram arrived first; a
      // receive that lost is kept for the next call, so the datagram it takes is not lost.
      Task completedTask = await Task.WhenAny(receiveTask, Task.Delay(receiveTimeout)).ConfigureAwait(continueOnCapturedContext: false);

      if (completedTask != receiveTask)
      {
        _pendingReceive = receiveTask;
        throw new TimeoutException($"No event received within {receiveTimeout}");
      }

      UdpReceiveResult result = await receiveTask.ConfigureAwait(continueOnCapturedContext: false);

      // The payload must be UTF-8 JSON, and a malformed datagram makes DeserializeObject throw.
      return JsonConvert.DeserializeObject<SignatureUpdateEvent>(Encoding.UTF8.GetString(result.Buffer));
    }

    public void Dispose()
    {
      _client.Dispose();
    }
  }
}
