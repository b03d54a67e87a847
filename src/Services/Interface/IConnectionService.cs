/*
 * Exposes the current connectivity flag and a ConnectivityChanged event typed with the
 * Plugin.Connectivity handler.
 */
using Plugin.Connectivity.Abstractions;

namespace LorroTix.Services.Interface
{
    public interface IConnectionService
    {
        bool IsConnected { get; }
        event ConnectivityChangedEventHandler ConnectivityChanged;

    }

}
