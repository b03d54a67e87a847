/*
 * Wraps the Plugin.Connectivity singleton behind IConnectionService.
 */
using LorroTix.Services.Interface;
using Plugin.Connectivity;
using Plugin.Connectivity.Abstractions;

namespace LorroTix.Services.Helper
{
    /// <summary>
    /// The device's connection as Plugin.Connectivity reports it.
    /// </summary>
    public class ConnectionService : IConnectionService
    {
        /// <summary>
        /// Captured once at construction; IsConnected is read live on each access.
        /// </summary>
        private readonly IConnectivity _connectivity = CrossConnectivity.Current;

        public bool IsConnected => _connectivity.IsConnected;

        /// <summary>
        /// Handlers are attached straight to the plugin's event, so removing one needs the same
        /// delegate instance that was added.
        /// </summary>
        public event ConnectivityChangedEventHandler ConnectivityChanged
        {
            add { _connectivity.ConnectivityChanged += value; }
            remove { _connectivity.ConnectivityChanged -= value; }
        }
    }
}
