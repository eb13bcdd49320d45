/*
 * Builds the list of adapters offered for selection from the machine's network interfaces.
 * LoadAdapters keeps only interfaces that are up and are neither loopback nor tunnel. It asks
 * GetAddresses for each kept interface's IPv4, mask and IPv6 text, and marks the adapter whose
 * name equals the given name as selected, falling back to the first one. Any failure during
 * enumeration surfaces as a FileOperationException.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Net.NetworkInformation;

public sealed class NetworkAdapterLoader
{
    public static ObservableCollection<NetworkAdapter> LoadAdapters(string selectedName)
    {
        ObservableCollection<NetworkAdapter> adapters = new ObservableCollection<NetworkAdapter>();
        try
        {
            NetworkInterface[] interfaces = NetworkInterface.GetAllNetworkInterfaces();
            int index = 0;
            foreach (NetworkInterface networkInterface in interfaces)
            {
                // Interfaces that are down, loopback or tunnel are skipped and do not use up an
                // index.
                if (networkInterface.OperationalStatus == OperationalStatus.Up && networkInterface.NetworkInterfaceType != NetworkInterfaceType.Loopback
                    && networkInterface.NetworkInterfaceType != NetworkInterfaceType.Tunnel)
                {
                    string ipv4, subnet, ipv6, linkLocal;
                    GetAddresses(networkInterface, out ipv4, out subnet, out ipv6, out linkLocal);
                    NetworkAdapter adapter = new NetworkAdapter { IsSelected = networkInterface.Name.Equals(selectedName) };
                    // Index counts kept adapters only: a down interface followed by two up
                    // Ethernet interfaces gives indexes 0 and 1.
                    adapter.Index = index++;
                    adapter.Name = networkInterface.Name;
                    adapter.Driver(networkInterface.Description);
                    adapter.Vendor(networkInterface.NetworkInterfaceType.ToString());
                    adapter.Ipv4Address(ipv4);
                    adapter.Subnet(subnet);
                    // The manually set IPv6 address, else the one with the link-layer suffix.
                    adapter.Ipv6Address(ipv6 ?? linkLocal);
                    adapters.Add(adapter);
                }
            }
            if (adapters.Any())
            {
                // If no name matched, for example when selectedName is null or that adapter is
                // gone, the first kept adapter becomes selected; an empty list stays empty.
                if (adapters.Count(a => a.IsSelected) <= 0)
                    adapters[0].IsSelected = true;
            }
        }
        catch (Exception e)
        {
            // Any exception, including one from the address lookup, is wrapped with a fixed
            // message and kept as the inner exception.
            throw new FileOperationException("ネットワークアダプタの取得に失敗しました", e);
        }
        return adapters;
    }

    private static void GetAddresses(System.Net.NetworkInformation.NetworkInterface networkInterface, out string ipv4, out string subnet, out string ipv6, out string linkLocal)
    {
        // All outputs start as null, so the early return or a missing address family leaves them
        // null.
        ipv4 = null;
        subnet = null;
        ipv6 = null;
        linkLocal = null;
        if (networkInterface == null)
            return;
        System.Net.IPAddress ipv4Address, ipv4Mask, ipv6Address, linkLocalAddress;
        bool supportsIpv6;
        bool supportsIpv4 = networkInterface.Supports(System.Net.NetworkInformation.NetworkInterfaceComponent.IPv4);
        supportsIpv6 = networkInterface.Supports(System.Net.NetworkInformation.NetworkInterfaceComponent.IPv6);
        System.Net.NetworkInformation.UnicastIPAddressInformationCollection addresses = networkInterface.GetIPProperties().UnicastAddresses;
        ipv4Address = null;
        ipv4Mask = null;
        ipv6Address = null;
        linkLocalAddress = null;
        // Later entries overwrite earlier ones, so when there are several IPv4 addresses, or
        // several IPv6 addresses of one suffix kind, the last one in the collection wins. IPv6
        // entries with any other suffix origin are ignored.
        foreach (System.Net.NetworkInformation.UnicastIPAddressInformation address in addresses)
        {
            if (address.Address.AddressFamily == System.Net.Sockets.AddressFamily.InterNetwork)
            {
                ipv4Address = address.Address;
                ipv4Mask = address.IPv4Mask;
            }
            else if (address.Address.AddressFamily == System.Net.Sockets.AddressFamily.InterNetworkV6)
            {
                if (address.SuffixOrigin.Equals(System.Net.NetworkInformation.SuffixOrigin.LinkLayerAddress))
                    linkLocalAddress = address.Address;
                else if (address.SuffixOrigin.Equals(System.Net.NetworkInformation.SuffixOrigin.Manual))
                    ipv6Address = address.Address;
            }
        }
        if (supportsIpv4 && ipv4Address != null)
        {
            ipv4 = ipv4Address.ToString();
            // The mask may be null; subnet then stays null while ipv4 is still set.
            subnet = ipv4Mask?.ToString();
        }
        if (supportsIpv6 && ipv6Address != null)
            ipv6 = ipv6Address.ToString();
        if (supportsIpv6 && linkLocalAddress != null)
            linkLocal = linkLocalAddress.ToString();
    }
}
