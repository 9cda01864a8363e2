// Stands in for Plugin.Connectivity (Xam.Plugin.Connectivity): the state comes from this machine's network interfaces.
using System;
using System.Linq;
using System.Net.NetworkInformation;

namespace Plugin.Connectivity.Abstractions
{
    public interface IConnectivity
    {
        bool IsConnected { get; }
    }
}

namespace Plugin.Connectivity
{
    public class ConnectivityImplementation : Abstractions.IConnectivity
    {
        public bool IsConnected => NetworkInterface.GetAllNetworkInterfaces().Any(n =>
            n.OperationalStatus == OperationalStatus.Up && n.NetworkInterfaceType != NetworkInterfaceType.Loopback);
    }

    public static class CrossConnectivity
    {
        static readonly Lazy<Abstractions.IConnectivity> _implementation = new Lazy<Abstractions.IConnectivity>(() => new ConnectivityImplementation());

        public static Abstractions.IConnectivity Current => _implementation.Value;
    }
}
