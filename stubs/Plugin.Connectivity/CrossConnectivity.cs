// Stand-in for the Xam.Plugin.Connectivity package, which no registry serves here: the device's network
// state, the machine's at start (an interface other than loopback is up), switched by the device stand-in.
using System.Linq;
using System.Net.NetworkInformation;

namespace Plugin.Connectivity
{
    public class Connectivity
    {
        public bool IsConnected { get; set; } = NetworkInterface.GetAllNetworkInterfaces().Any(network =>
            network.OperationalStatus == OperationalStatus.Up && network.NetworkInterfaceType != NetworkInterfaceType.Loopback);
    }

    public static class CrossConnectivity
    {
        public static Connectivity Current { get; } = new Connectivity();
    }
}
