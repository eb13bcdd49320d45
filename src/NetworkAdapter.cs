/*
 * Holds one network adapter's details for a selectable list. The selection flag, list number, name
 * and MAC address are properties, while driver, vendor, IPv4, subnet and IPv6 are kept through
 * get/set method pairs. NetworkScanner.StartScan reads the name, both addresses and the MAC of the
 * selected adapter to run its search.
 */
using FirmwareUpgradeTool.Model;

// ネットワークアダプター情報モデル
public sealed class NetworkAdapter
{
    // IPアドレスの種類
    public enum IpAddressFamily
    {
        IPv4,
        IPv6
    }

    #region ネットワークアダプター情報メンバ
    // 選択状態
    private bool isSelected;
    // 一覧番号
    private int index;
    // アダプター名
    private string name;
    // ドライバー
    private string driver;
    // ベンダー
    private string vendor;
    // IPv4アドレス
    private string ipv4Address;
    // サブネット
    private string subnet;
    // IPv6アドレス
    private string ipv6Address;
    // MACアドレス
    private string macAddress;


    // 選択状態
    public bool IsSelected
    {
        get
        {
            return isSelected;

        }

        set
        {
            isSelected = value;
        }
    }
    // 一覧番号
    public int Index
    {
        get
        {
            return index;

        }

        set
        {
            index = value;
        }
    }
    // アダプター名
    public string Name
    {
        get
        {
            return name;

        }

        set
        {
            name = value;
        }
    }
    // ドライバー
    public string Driver()
    {
        return driver;

    }
    /// <summary>
    /// Driver and the other method pairs are overloads, not properties: the parameterless form
    /// reads and the one-argument form writes, so they cannot be used with property syntax or in
    /// WPF binding paths.
    /// </summary>
    public void Driver(string value)
    {
        driver = value;
    }
    // ベンダー
    public string Vendor()
    {
        return vendor;

    }
    public void Vendor(string value)
    {
        vendor = value;
    }
    // IPv4アドレス
    public string Ipv4Address()
    {
        return ipv4Address;

    }
    /// <summary>
    /// The IPv4 string read through this pair decides whether StartScan runs its first phase; a
    /// null or empty value skips it.
    /// </summary>
    public void Ipv4Address(string value)
    {
        ipv4Address = value;
    }
    // サブネット
    public string Subnet()
    {
        return subnet;

    }
    public void Subnet(string value)
    {
        subnet = value;
    }
    // IPv6アドレス
    public string Ipv6Address()
    {
        return ipv6Address;

    }
    public void Ipv6Address(string value)
    {
        ipv6Address = value;
    }
    // MACアドレス
    public string MacAddress
    {
        get
        {
            return macAddress;

        }

        set
        {
            macAddress = value;
        }
    }
    #endregion
}
