using Converters;
using FirmwareUpgradeTool.Model;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Xml.Serialization;

/// <summary>
/// AppSettings class
/// This class needs to use XmlSerilization processing.
/// </summary>
[XmlRoot("appSetting")]
public sealed class AppSettings
{
    #region Public property

    /// <summary>
    /// Language list
    /// </summary>
    [XmlArray("supportLanguages"),
    XmlArrayItem("language")]
    public List<Language> SupportLanguages { get; set; }

    /// <summary>
    /// Station type list
    /// </summary>
    [XmlArray("stationTypes"),
    XmlArrayItem("stationType")]
    public ObservableCollection<StationType> StationTypes { get; set; }

    /// <summary>
    /// Is allow to write log
    /// </summary>
    [XmlElement("isWriteLog")]
    public bool WriteLog { get; set; }

    /// <summary>
    /// Is allow to write debug log
    /// </summary>
    [XmlElement("isWriteDebugLog")]
    public bool WriteDebugLog { get; set; }

    /// <summary>
    /// Is allow to write info log
    /// </summary>
    [XmlElement("isWriteInfoLog")]
    public bool WriteInfoLog { get; set; }

    /// <summary>
    /// Is allow to write communications log
    /// </summary>
    [XmlElement("isWriteCommunicationLog")]
    public bool WriteCommunicationLog { get; set; }

    /// <summary>
    /// Is allow to write response log
    /// </summary>
    [XmlElement("isWriteResponseLog")]
    public bool WriteResponseLog { get; set; }

    /// <summary>
    /// Port number for UDP communication
    /// </summary>
    [XmlElement("udpPortNumber")]
    public int UdpPortNumber { get; set; }

    /// <summary>
    /// IPv6 multicast address
    /// </summary>
    [XmlElement("ipV6MulticastAddress")]
    public string IpV6MulticastAddress { get; set; }

    /// <summary>
    /// Port number for TCP communication
    /// </summary>
    [XmlElement("tcpPortNumber")]
    public int TcpPortNumber { get; set; }

    /// <summary>
    /// Socket KeepAlive timeout period. [Unit: msec]
    /// Number of milliseconds until keep alive is started
    /// </summary>
    [XmlElement("socketKeepAliveTimeout")]
    public int SocketKeepAliveTimeout { get; set; }

    /// <summary>
    /// Socket KeepAlive send interval. [Unit: msec]
    /// Number of milliseconds between TCP keep alive retransmissions
    /// </summary>
    [XmlElement("socketKeepAliveInterval")]
    public int SocketKeepAliveInterval { get; set; }

    /// <summary>
    /// FTP KeepAlive send interval [Unit: msec]
    /// </summary>
    [XmlElement("ftpKeepAliveInterval")]
    public int FtpKeepAliveInterval { get; set; }

    /// <summary>
    /// FTP connection timeout [Unit: msec]
    /// </summary>
    [XmlElement("ftpConnectionTimeout")]
    public int FtpConnectionTimeout { get; set; }

    /// <summary>
    /// TCP connection timeout [Unit: msec]
    /// </summary>
    [XmlElement("tcpConnectionTimeout")]
    public int TcpConnectionTimeout { get; set; }

    /// <summary>
    /// TCP transmission timeout time [Unit: msec]
    /// </summary>
    [XmlElement("tcpTransmissionTimeout")]
    public int TcpTransmissionTimeout { get; set; }

    /// <summary>
    /// Time to confirm the alert event [Unit: msec]
    /// </summary>
    [XmlElement("warningConfirmTimeout")]
    public int WarningConfirmTimeout { get; set; }

    /// <summary>
    /// Maximum number of lines displayed in the list [Unit: row]
    /// </summary>
    [XmlElement("listMaxDisplayRow")]
    public int ListMaxDisplayRow { get; set; }

    /// <summary>
    /// Name of the target network adapter
    /// </summary>
    [XmlElement("targetNetworkAdapter")]
    public string TargetNetworkAdapter { get; set; }

    /// <summary>
    /// Timeout to receive broadcast responses from units. [Unit: msec]
    /// </summary>
    [XmlElement("broadcastReciveTimeout")]
    public int BroadcastReceiveTimeout { get; set; }

    /// <summary>
    /// constant value of the maximum number of threads to which the firmware is updated
    /// </summary>
    [XmlElement("FirmwareUpgradeMaxThreads")]
    public int FirmwareUpgradeMaxThreads { get; set; }

    #endregion

    #region Public methods

    /// <summary>
    /// Mark the language with the specified culture name as the display language.
    /// </summary>
    /// <param name="cultureName">Culture name of the display language.</param>
    public void SetDisplayLanguage(string cultureName)
    {
        // A null or empty name leaves the current display language flags untouched, rather than
        // clearing them all.
        if (string.IsNullOrEmpty(cultureName))
        {
            return;
        }

        // SupportLanguages must have been loaded from the settings XML; a null list throws here.
        for (int i = 0; i < SupportLanguages.Count; i++)
        {
            // Every language is assigned, not only the match, so at most one language ends up
            // flagged. The culture name is compared ignoring case. If nothing matches, every
            // language is cleared.
            SupportLanguages[i].IsDisplayLanguage = cultureName.Equals(SupportLanguages[i].CultureName, StringComparison.OrdinalIgnoreCase);
        }
    }

    /// <summary>
    /// Set the target network adapter.
    /// </summary>
    /// <param name="adapter">Network adapter to target.</param>
    public void SetTargetNetworkAdapter(NetworkAdapter adapter)
    {
        // A null adapter keeps the previously stored adapter name.
        if (adapter == null)
        {
            return;
        }

        // Only the adapter name is stored, so the adapter is matched by name when the settings are
        // loaded again.
        TargetNetworkAdapter = adapter.Name;
    }
    #endregion
}

/// <summary>
/// The view model related to the station list of monitor screen
/// </summary>
public sealed class StationListViewModel : NotifyPropertyChangedModelBase
{
    #region Public property

    /// <summary>
    /// List display mode
    /// </summary>
    public enum ListMode
    {
        /// <summary>
        /// Init mode
        /// </summary>
        Init,

        /// <summary>
        /// Editing mode
        /// </summary>
        Editing,

        /// <summary>
        /// Update mode
        /// </summary>
        Update
    }

    /// <summary>
    /// List display mode
    /// </summary>
    public ListMode StationListMode { get; set; }

    /// <summary>
    /// Binding data source to station list
    /// </summary>
    public ObservableCollection<StationViewModel> Stations
    {
        get
        {
            return _stations;
        }
        set
        {
            // The assignment and change notification are skipped when the same instance is
            // assigned again, which avoids needless rebinding in the view. The same check guards
            // each setter below.
            if (_stations == value)
            {
                return;
            }

            _stations = value;
            RaisePropertyChanged(StringDecoder.GetString(1701361064));
        }
    }  ObservableCollection<StationViewModel> _stations;

    /// <summary>
    /// Binding data source to Ip network adapter
    /// </summary>
    public ObservableCollection<NetworkAdapter> NetworkAdapters
    {
        get
        {
            return _networkAdapters;
        }
        set
        {
            if (_networkAdapters == value)
            {
                return;
            }

            _networkAdapters = value;
            RaisePropertyChanged(StringDecoder.GetString(1701361055));
        }
    }  ObservableCollection<NetworkAdapter> _networkAdapters;

    /// <summary>
    /// Binding data source to Ip network adapter
    /// </summary>
    public NetworkAdapter SelectedNetworkAdapter
    {
        get
        {
            return _selectedNetworkAdapter;
        }
        set
        {
            if (_selectedNetworkAdapter == value)
            {
                return;
            }

            _selectedNetworkAdapter = value;
            RaisePropertyChanged(StringDecoder.GetString(1701361029));
        }
    }  NetworkAdapter _selectedNetworkAdapter;

    /// <summary>
    /// Binding data source to station type
    /// </summary>
    public ObservableCollection<StationType> StationTypes
    {
        get
        {
            if (_stationTypes != null)
            {
                return _stationTypes;
            }

            // The first read builds the list once: an unspecified entry first, then the configured
            // station types. Later reads return the same collection, so no change notification is
            // raised for this first build.
            _stationTypes = new ObservableCollection<StationType>();

            //Add unspecified station type
            var stationType = new StationType()
            {
                IsSelected = true,
                TypeKey = StringDecoder.GetString(1701361130),
                TypeName = StringDecoder.GetString(1701361130)
            };
            // Building the list also sets the selection, so the unspecified entry is selected the
            // first time this list is read and SelectedStationType stays null until then.
            SelectedStationType = stationType;
            _stationTypes.Add(SelectedStationType);

            //Add other station types
            foreach (var t in NetworkAdapterContext.GetConfig().StationTypes)
            {
                // The configured StationType objects are added as they are, not copied, so
                // clearing IsSelected here changes the shared settings objects and leaves only the
                // unspecified entry marked selected.
                t.IsSelected = false;
                _stationTypes.Add(t);
            }

            return _stationTypes;
        }
        set
        {
            if (_stationTypes == value)
            {
                return;
            }

            _stationTypes = value;
            RaisePropertyChanged(StringDecoder.GetString(1701361116));
        }
    }  ObservableCollection<StationType> _stationTypes;

    /// <summary>
    /// Binding data source to selected station type
    /// </summary>
    public StationType SelectedStationType
    {
        get
        {
            return _selectedStationType;
        }
        set
        {
            if (_selectedStationType == value)
            {
                return;
            }

            _selectedStationType = value;
            RaisePropertyChanged(StringDecoder.GetString(1701361103));
        }
    }  StationType _selectedStationType;
    #endregion

    #region Public methods

    /// <summary>
    /// Get the station type of the specified type key or type name.
    /// </summary>
    /// <param name="typeKey">Station type key or type name.</param>
    /// <returns>Return station type specified by type key or type name. 
    /// Return null if no specified station type exists.</returns>
    public StationType FindStationType(string typeKey)
    {
        // Reading StationTypes builds the list on first use, so the unspecified entry can be found
        // here as well.
        foreach (var t in StationTypes)
        {
            // The match is ordinal and case-sensitive, keys are checked before names within each
            // entry, and the first match in list order wins. typeKey must not be null, because
            // calling Equals on null throws.
            if (typeKey.Equals(t.TypeKey) || typeKey.Equals(t.TypeName))
            {
                return t;
            }
        }

        return null;
    }

    /// <summary>
    /// Set station type name
    /// </summary>
    /// <param name="name">Station type name</param>
    public void SetDefaultStationTypeName(string name)
    {
        // Index 0 is always the unspecified entry added first by the StationTypes getter, so this
        // renames that entry. Reading StationTypes here builds the list if it was not built yet.
        StationTypes[0].TypeName = name;
    }

    /// <summary>
    /// Initialize station status.
    /// </summary>
    public void RefreshStationStatuses()
    {
        // With no stations or an empty list there is nothing to refresh.
        if (Stations == null || !Stations.Any())
        {
            return;
        }

        //Station status initialized
        foreach (var station in Stations)
        {
            // The status text is rebuilt from each station's current status type, for example
            // after the display language changes.
            station.Status = station.GetStatusText(station.StationStatusType);
        }
    }

    /// <summary>
    /// Add manual input row
    /// </summary>
    public void AddStation()
    {
        // Each manual row gets this method as its add action, so the row can request the next
        // blank entry row itself. Stations must be set before this is called.
        Stations.Add(new StationViewModel()
        {
            RowMode = StationViewModel.RowEditState.Manual,
            AddStationAction = AddStation
        });
    }
    #endregion
}

/// <summary>
/// ResourceDocument
/// This class needs to use XmlSerilization processing.
/// </summary>
[XmlRoot("resource")]
public sealed class ResourceDocument
{
    #region Public property

    /// <summary>
    /// Resource item list
    /// </summary>
    [XmlArray("items"),
    XmlArrayItem("item")]
    public List<Item> Items { get; set; }
    #endregion
}
