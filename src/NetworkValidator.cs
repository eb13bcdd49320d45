/// <summary>
/// Checks address strings. IsIpAddressFormat tests one pattern, while IsSupportedIpAddress needs a
/// match with either of two patterns and then a successful IPAddress.TryParse that yields an IPv4
/// or IPv6 family. The regular expressions are built anew on each call, and a string that passes
/// the patterns but does not parse is rejected.
/// </summary>
public sealed class NetworkValidator
{
    public static bool IsIpAddressFormat(string address)
    {
        System.Text.RegularExpressions.Regex regex = new System.Text.RegularExpressions.Regex(StringDecoder.GetString(1701355920));
        return regex.IsMatch(address);
    }

    public static bool IsSupportedIpAddress(string address)
    {
        System.Text.RegularExpressions.Regex ipv4Regex = new System.Text.RegularExpressions.Regex
        (StringDecoder.GetString(1701356029));
        System.Text.RegularExpressions.Regex ipv6Regex = new System.Text.RegularExpressions.Regex
        (StringDecoder.GetString(1701355521));
        if (!ipv4Regex.IsMatch(address) && !ipv6Regex.IsMatch(address))
            return false;
        System.Net.IPAddress parsed;
        if (System.Net.IPAddress.TryParse(address, out parsed))
        {
            if (parsed.AddressFamily != System.Net.Sockets.AddressFamily.InterNetwork
                && parsed.AddressFamily != System.Net.Sockets.AddressFamily.InterNetworkV6)
                return false;
        }
        else
        {
            return false;
        }
        return true;
    }
}
