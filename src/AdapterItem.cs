/// <summary>
/// Holds one station's transfer endpoints, its view model, a position and two flags behind plain
/// getters and setters, and decides from them whether the station counts as compatible.
/// IsCompatible reads the firmware version through GetInfo, so SetInfo must be called first, and it
/// combines that version, the caller's version string and the active flag.
/// </summary>
public sealed class AdapterItem
{
    private SupportTool.Transmissions.NetworkCommon networkCommon;
    private SupportTool.Transmissions.FTPCommon ftpCommon;
    private Converters.StationViewModel info;
    private int index;
    private bool isActive;
    private bool isMarked;
    public SupportTool.Transmissions.NetworkCommon GetNetworkCommon()
    {
        return networkCommon;
    }

    public void SetNetworkCommon(SupportTool.Transmissions.NetworkCommon value)
    {
        networkCommon = value;
    }

    public SupportTool.Transmissions.FTPCommon GetFtpCommon()
    {
        return ftpCommon;
    }

    public void SetFtpCommon(SupportTool.Transmissions.FTPCommon value)
    {
        ftpCommon = value;
    }

    public Converters.StationViewModel GetInfo()
    {
        return info;
    }

    public void SetInfo(Converters.StationViewModel value)
    {
        info = value;
    }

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

    public bool IsActive()
    {
        return isActive;
    }

    public void SetIsActive(bool value)
    {
        isActive = value;
    }

    public bool IsMarked()
    {
        return isMarked;
    }

    public void SetIsMarked(bool value)
    {
        isMarked = value;
    }

    /// <summary>
    /// Every accepting branch also requires IsActive, so an inactive item is never compatible. An
    /// active one passes if its firmware equals the fixed string, if its firmware matches the
    /// pattern, or if the given version matches that same pattern.
    /// </summary>
    public bool IsCompatible(string version)
    {
        if (StringDecoder.GetString(1701361273).Equals(GetInfo().FirmwareVersion) && IsActive())
            return true;
        if (System.Text.RegularExpressions.Regex.IsMatch(GetInfo().FirmwareVersion, StringDecoder.GetString(1701361163))
            && IsActive())
            return true;
        if (System.Text.RegularExpressions.Regex.IsMatch(version, StringDecoder.GetString(1701361163))
            && IsActive())
            return true;
        return false;
    }
}
