// Stand-in for Plugin.Connectivity (Xam.Plugin.Connectivity): CrossConnectivity.Current with
// IsConnected (a network interface other than loopback is up), IsRemoteReachable (really opens a
// TCP connection to the host and port) and ConnectivityChanged (raised when the machine's network
// availability changes).
using System;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Threading.Tasks;
using Plugin.Connectivity.Abstractions;

namespace Plugin.Connectivity.Abstractions
{
    public delegate void ConnectivityChangedEventHandler(object sender, ConnectivityChangedEventArgs e);

    public class ConnectivityChangedEventArgs : EventArgs
    {
        public bool IsConnected { get; set; }
    }

    public interface IConnectivity
    {
        bool IsConnected { get; }
        Task<bool> IsRemoteReachable(string host, int port = 80, int msTimeout = 5000);
        event ConnectivityChangedEventHandler ConnectivityChanged;
    }
}

namespace Plugin.Connectivity
{
    public static class CrossConnectivity
    {
        public static IConnectivity Current { get; set; } = new NetworkConnectivity();
    }

    public class NetworkConnectivity : IConnectivity
    {
        public NetworkConnectivity()
        {
            NetworkChange.NetworkAvailabilityChanged += (s, e) =>
                ConnectivityChanged?.Invoke(this, new ConnectivityChangedEventArgs { IsConnected = e.IsAvailable });
        }

        public event ConnectivityChangedEventHandler ConnectivityChanged;

        public bool IsConnected => NetworkInterface.GetIsNetworkAvailable();

        /// <summary>
        /// Tries a TCP connection within msTimeout. The host may be given as an address such as
        /// "https://host/"; then its host name is used.
        /// </summary>
        public async Task<bool> IsRemoteReachable(string host, int port = 80, int msTimeout = 5000)
        {
            if (Uri.TryCreate(host, UriKind.Absolute, out var uri) && !string.IsNullOrEmpty(uri.Host))
                host = uri.Host;
            using (var client = new TcpClient())
            {
                try
                {
                    var connect = client.ConnectAsync(host, port);
                    if (await Task.WhenAny(connect, Task.Delay(msTimeout)) != connect)
                        return false;
                    await connect;
                    return client.Connected;
                }
                catch (SocketException)
                {
                    return false;
                }
            }
        }
    }
}
