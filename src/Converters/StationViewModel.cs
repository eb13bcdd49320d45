/*
 * Holds one station entry: identity, station type, addressing, credentials, firmware versions and
 * upgrade status, raising change notifications for most bound values. An entry is either typed in
 * through the default constructor or built from an array of imported fields. Selecting a manual
 * entry unlocks its editable cells and can fire a one-shot add action. IsUpgradeNeeded and
 * CanUpgradeTo compare firmware versions against the selected type's DecryptTargetVersion and the
 * StationType NA_ bounds. Before comparing, each version is parsed as a number and divided by 100.
 * Status text is looked up from localization using the StatusType member name.
 */
namespace Converters
{
    using FirmwareUpgradeTool.Model;
    using System;
    using System.Linq;
    using System.Text.RegularExpressions;

    public sealed partial class StationViewModel : NotifyPropertyChangedModelBase
    {
        /// <summary>
        /// New entries start as Manual; the imported-fields constructor switches this to Imported.
        /// </summary>
        private StationViewModel.RowEditState rowMode = StationViewModel.RowEditState.Manual;
        private bool isSelected;
        private Action addStationAction;
        private bool canAddStation;
        private string number;
        private string name;
        private string location;
        private bool isStationTypeEditable;
        private bool isStationTypeError;
        /// <summary>
        /// Taken from the config object once per entry, so every entry offers and searches the same
        /// type list.
        /// </summary>
        private readonly System.Collections.ObjectModel.ObservableCollection<FirmwareUpgradeTool.Model.StationType> stationTypes = NetworkAdapterContext.GetConfig().StationTypes;
        private FirmwareUpgradeTool.Model.StationType selectedStationType;
        private string stationTypeName;
        private string stationTypeValueInFile;
        private NetworkAdapter.IpAddressFamily ipAddressFamily = NetworkAdapter.IpAddressFamily.IPv4;
        private string ipVersion;
        private string transMode;
        /// <summary>
        /// Starts true to match the IPv4 default of ipAddressFamily until IpVersion is assigned.
        /// </summary>
        private bool isIpV4 = true;
        private bool isIpAddressEditable;
        private bool isIpAddressError;
        private string ipAddress;
        private string ipAddressV4;
        private string ipAddressV6;
        private string macAddress;
        private string firmwareVersion;
        private string newFirmwareVersion;
        private bool isUserIdEditable;
        private bool isUserIdError;
        private string userId;
        private bool isPasswordEditable;
        private bool isPasswordError;
        private string password;
        private StationViewModel.StatusType stationStatusType;
        private string status;

        public StationViewModel()
        {
            this.CanAddStation = true;
        }

        /// <summary>
        /// Reads fixed positions: 1 MAC, 2 transfer mode, 3 IP, 12 and then 5 type key, 7 name, 9
        /// number, 10 location, 11 firmware. Each index is checked against Length, so a short array
        /// leaves the later properties unset. Every value has the same decoded substring removed
        /// before use.
        /// </summary>
        public StationViewModel(string[] fields)
        {
            try
            {
                // Set first so the RowMode setter makes user ID and password editable for imported
                // entries.
                this.RowMode = StationViewModel.RowEditState.Imported;

                if (fields.Length > 1)
                {
                    this.MacAddress = fields[1].Replace(StringDecoder.GetString(1701355631), string.Empty);
                }

                if (fields.Length > 2)
                {
                    string transMode = fields[2].Replace(StringDecoder.GetString(1701355631), string.Empty);
                    // The transfer mode chooses one of two decoded version strings, which the
                    // IpVersion setter then turns into an address family and TransMode.
                    this.IpVersion = (StringDecoder.GetString(1701360737).Equals(transMode) || StringDecoder.GetString(1701360729).Equals(transMode)) ? StringDecoder.GetString(1701360721) : StringDecoder.GetString(1701360729);
                }

                if (fields.Length > 3)
                {
                    this.IpAddress = fields[3].Replace(StringDecoder.GetString(1701355631), string.Empty);
                }

                if (fields.Length > 5)
                {
                    // The key at index 12 is tried first; index 5 is used when that lookup misses
                    // or the array is too short. A miss leaves SelectedStationType null, because
                    // the setter returns early when null is assigned over null.
                    if (fields.Length > 12)
                    {
                        string stationTypeKey = fields[12].Replace(StringDecoder.GetString(1701355631), string.Empty);
                        this.SelectedStationType = this.StationTypes.FirstOrDefault(stationType => stationType.TypeKey.Equals(stationTypeKey));
                    }

                    if (this.SelectedStationType == null)
                    {
                        string typeKeyValue = fields[5].Replace(StringDecoder.GetString(1701355631), string.Empty);
                        this.SelectedStationType = this.StationTypes.FirstOrDefault(stationType => stationType.TypeKey.Equals(typeKeyValue));
                    }
                }

                if (fields.Length > 7)
                {
                    this.Name = fields[7].Replace(StringDecoder.GetString(1701355631), string.Empty);
                }

                if (fields.Length > 9)
                {
                    this.Number = fields[9].Replace(StringDecoder.GetString(1701355631), string.Empty);
                }

                if (fields.Length > 10)
                {
                    this.Location = fields[10].Replace(StringDecoder.GetString(1701355631), string.Empty);
                }

                if (fields.Length > 11)
                {
                    this.FirmwareVersion = fields[11].Replace(StringDecoder.GetString(1701355631), string.Empty);
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        public StationViewModel.RowEditState RowMode
        {
            get => rowMode;
            set
            {
                // Only a change to Imported has an effect; switching away does not reset the
                // editable flags, and no notification is raised for RowMode.
                if (value == rowMode)
                    return;
                rowMode = value;
                if (rowMode == StationViewModel.RowEditState.Imported)
                {
                    this.IsUserIdEditable = true;
                    this.IsPasswordEditable = true;
                }
            }
        }

        public bool IsSelected
        {
            get => isSelected;
            set
            {
                if (value == isSelected)
                    return;

                isSelected = value;
                // Only manual entries tie editability to selection; imported entries keep the
                // flags set by RowMode.
                if (this.rowMode == StationViewModel.RowEditState.Manual)
                {
                    this.IsStationTypeEditable = this.isSelected;
                    this.IsIpAddressEditable = this.isSelected;
                    this.IsUserIdEditable = this.isSelected;
                    this.IsPasswordEditable = this.isSelected;
                }

                // The add action runs on the first selection only and is then cleared.
                // CanAddStation is set true only by the default constructor, so imported entries
                // skip it unless the flag is set later.
                if (this.isSelected && this.CanAddStation && this.AddStationAction != null)
                {
                    this.AddStationAction();
                    this.AddStationAction = null;
                }
                this.RaisePropertyChanged(StringDecoder.GetString(1701360713));
            }
        }

        public System.Action AddStationAction
        {
            get => addStationAction;
            set { addStationAction = value; }
        }

        public bool CanAddStation
        {
            get => canAddStation;
            set { canAddStation = value; }
        }

        public string Number
        {
            get => number;
            set
            {
                if (value == number)
                    return;

                number = value;
                this.RaisePropertyChanged(StringDecoder.GetString(1701360826));
            }
        }

        public string Name
        {
            get => name;
            set
            {
                if (value == name)
                    return;

                name = value;
                this.RaisePropertyChanged(StringDecoder.GetString(1701360815));
            }
        }

        public string Location
        {
            get => location;
            set
            {
                if (value == location)
                    return;

                location = value;
                this.RaisePropertyChanged(StringDecoder.GetString(1701360802));
            }
        }

        public bool IsStationTypeEditable
        {
            get => isStationTypeEditable;
            set
            {
                if (value == isStationTypeEditable)
                    return;

                isStationTypeEditable = value;
                this.RaisePropertyChanged(StringDecoder.GetString(1701360785));
            }
        }

        public bool IsStationTypeError
        {
            get => isStationTypeError;
            set
            {
                if (value == isStationTypeError)
                    return;

                isStationTypeError = value;
                this.RaisePropertyChanged(StringDecoder.GetString(1701360885));
            }
        }

        public System.Collections.ObjectModel.ObservableCollection<FirmwareUpgradeTool.Model.StationType> StationTypes => stationTypes;

        public FirmwareUpgradeTool.Model.StationType SelectedStationType
        {
            get => selectedStationType;
            set
            {
                if (value == selectedStationType)
                    return;

                selectedStationType = value;
                // Copies name and ValueInFile from the new type. The StationTypeValueInFile setter
                // then looks the type up again by ValueInFile, so when several types share that
                // value the first in StationTypes ends up selected.
                this.StationTypeName = selectedStationType.TypeName;
                this.StationTypeValueInFile = selectedStationType.ValueInFile;
                this.RaisePropertyChanged(StringDecoder.GetString(1701361103));
            }
        }

        public string StationTypeName
        {
            get => stationTypeName;
            set
            {
                if (value == stationTypeName)
                    return;

                stationTypeName = value;
                this.RaisePropertyChanged(StringDecoder.GetString(1701360862));
            }
        }

        public string StationTypeValueInFile
        {
            get => stationTypeValueInFile;
            set
            {
                if (value == stationTypeValueInFile)
                    return;

                stationTypeValueInFile = value;
                // Writes the fields directly, without notifications, keeping type, name and
                // ValueInFile in step. A value matching no type leaves both type and name null.
                selectedStationType = stationTypes.FirstOrDefault(stationType => stationType.ValueInFile == stationTypeValueInFile);
                stationTypeName = selectedStationType?.TypeName;
            }
        }

        public string IpVersion
        {
            get => ipVersion;
            set
            {
                ipVersion = value;
                // Only the exact string "1" means IPv4; any other value, null included, selects
                // IPv6. There is no unchanged-value check, and only IsIpV4 raises a notification,
                // not IpVersion or TransMode.
                if ("1".Equals(ipVersion))
                {
                    ipAddressFamily = NetworkAdapter.IpAddressFamily.IPv4;
                    IsIpV4 = true;
                    transMode = StringDecoder.GetString(1701360836);
                    return;
                }

                ipAddressFamily = NetworkAdapter.IpAddressFamily.IPv6;
                IsIpV4 = false;
                transMode = StringDecoder.GetString(1701361471);
            }
        }

        public string TransMode => transMode;

        public bool IsIpV4
        {
            get => isIpV4;
            set
            {
                if (value == isIpV4)
                    return;
                isIpV4 = value;
                this.RaisePropertyChanged(StringDecoder.GetString(1701361458));
            }
        }

        public bool IsIpAddressEditable
        {
            get => isIpAddressEditable;
            set
            {
                if (value == isIpAddressEditable)
                    return;

                isIpAddressEditable = value;
                this.RaisePropertyChanged(StringDecoder.GetString(1701361447));
            }
        }

        public bool IsIpAddressError
        {
            get => isIpAddressError;
            set
            {
                if (value == isIpAddressError)
                    return;
                isIpAddressError = value;
                this.RaisePropertyChanged(StringDecoder.GetString(1701361417));
            }
        }

        public string IpAddress
        {
            get
            {
                // With no address set, the getter falls back to the V4 or V6 address for the
                // current family and caches it in ipAddress without a notification. Once cached,
                // later family changes do not replace it.
                if (string.IsNullOrEmpty(ipAddress))
                {
                    if (ipAddressFamily == NetworkAdapter.IpAddressFamily.IPv4)
                    {
                        ipAddress = IpAddressV4;
                    }
                    else
                    {
                        ipAddress = IpAddressV6;
                    }
                }
                return ipAddress;
            }
            set
            {
                if (value == ipAddress)
                    return;
                ipAddress = value;
                this.RaisePropertyChanged(StringDecoder.GetString(1701361520));
            }
        }

        public string IpAddressV4
        {
            get => ipAddressV4;
            set
            {
                if (value == ipAddressV4)
                    return;
                // Neither this nor the V6 setter raises a notification; the values reach IpAddress
                // through its getter fallback.
                ipAddressV4 = value;
            }
        }

        public string IpAddressV6
        {
            get => ipAddressV6;
            set
            {
                if (value == ipAddressV6)
                    return;
                ipAddressV6 = value;
            }
        }

        public string MacAddress
        {
            get => macAddress;
            set
            {
                if (value == macAddress)
                    return;
                macAddress = value;
                this.RaisePropertyChanged(StringDecoder.GetString(1701361504));
            }
        }

        public string FirmwareVersion
        {
            get => firmwareVersion;
            set
            {
                if (value == firmwareVersion)
                    return;
                firmwareVersion = value;
                this.RaisePropertyChanged(StringDecoder.GetString(1701361489));
            }
        }

        public string NewFirmwareVersion
        {
            get => newFirmwareVersion;
            set
            {
                if (value == newFirmwareVersion)
                    return;
                newFirmwareVersion = value;
                this.RaisePropertyChanged(StringDecoder.GetString(1701361599));
            }
        }

        public bool IsUserIdEditable
        {
            get => isUserIdEditable;
            set
            {
                if (value == isUserIdEditable)
                    return;
                isUserIdEditable = value;
                this.RaisePropertyChanged(StringDecoder.GetString(1701361568));
            }
        }

        public bool IsUserIdError
        {
            get => isUserIdError;
            set
            {
                if (value == isUserIdError)
                    return;
                isUserIdError = value;
                this.RaisePropertyChanged(StringDecoder.GetString(1701361551));
            }
        }

        public string UserId
        {
            get => userId;
            set
            {
                if (value == userId)
                    return;
                userId = value;
                this.RaisePropertyChanged(StringDecoder.GetString(1701361659));
            }
        }

        public bool IsPasswordEditable
        {
            get => isPasswordEditable;
            set
            {
                if (value == isPasswordEditable)
                    return;
                isPasswordEditable = value;
                this.RaisePropertyChanged(StringDecoder.GetString(1701361640));
            }
        }

        public bool IsPasswordError
        {
            get => isPasswordError;
            set
            {
                if (value == isPasswordError)
                    return;
                isPasswordError = value;
                this.RaisePropertyChanged(StringDecoder.GetString(1701361617));
            }
        }

        public string Password
        {
            get => password;
            set
            {
                if (value == password)
                    return;
                password = value;
                this.RaisePropertyChanged(StringDecoder.GetString(1701361215));
            }
        }

        public StationViewModel.StatusType StationStatusType
        {
            get => stationStatusType;
            set
            {
                if (value == stationStatusType)
                    return;
                stationStatusType = value;
                this.RaisePropertyChanged(StringDecoder.GetString(1701361198));
            }
        }

        public string Status
        {
            get
            {
                // Empty text is filled from the current StationStatusType and cached. Setting the
                // type alone later therefore leaves a non-empty Status unchanged;
                // ApplyStationStatus sets both.
                if (string.IsNullOrEmpty(status))
                {
                    status = GetStatusText(stationStatusType);
                }

                return status;
            }
            set
            {
                if (value == status)
                    return;

                status = value;
                this.RaisePropertyChanged(StringDecoder.GetString(1701361174));
            }
        }

        /// <summary>
        /// Decides whether the offered version is newer than what the station runs. A version
        /// matching the decoded pattern returns allowLabelVersion outright. Otherwise each version
        /// string has a decoded substring removed, is parsed as a double (0 when parsing fails) and
        /// is divided by 100, so a string parsing to 250 becomes 2.50. For the decoded type key, an
        /// offered version inside NA_MIN_VERSION..NA_CRYPT_START_VERSION never counts as needed.
        /// </summary>
        public bool IsUpgradeNeeded(string version, bool allowLabelVersion)
        {
            try
            {
                if (Regex.IsMatch(version, StringDecoder.GetString(1701361163)))
                {
                    return allowLabelVersion;
                }

                double targetVersionValue;
                double actualVersionValue;
                double.TryParse(this.SelectedStationType.DecryptTargetVersion.Replace(StringDecoder.GetString(1701356509), string.Empty), out targetVersionValue);
                targetVersionValue /= 100;
                double.TryParse(version.Replace(StringDecoder.GetString(1701356509), string.Empty), out actualVersionValue);
                actualVersionValue /= 100;

                // A current firmware equal to this fixed value, or matching the pattern below,
                // needs an upgrade whenever the offered version is above the target.
                if (StringDecoder.GetString(1701361273).Equals(this.FirmwareVersion))
                {
                    if (StringDecoder.GetString(1701361265).Equals(this.SelectedStationType.TypeKey) && actualVersionValue >= StationType.NA_MIN_VERSION && actualVersionValue <= StationType.NA_CRYPT_START_VERSION)
                    {
                        return false;
                    }

                    return actualVersionValue <= targetVersionValue ? false : true;
                }

                if (Regex.IsMatch(this.FirmwareVersion, StringDecoder.GetString(1701361163)))
                {
                    if (StringDecoder.GetString(1701361265).Equals(this.SelectedStationType.TypeKey) && actualVersionValue >= StationType.NA_MIN_VERSION && actualVersionValue <= StationType.NA_CRYPT_START_VERSION)
                    {
                        return false;
                    }

                    return actualVersionValue > targetVersionValue;
                }

                // Otherwise the current version must lie in 0..target, or in
                // NA_MIN_VERSION..NA_CRYPT_START_VERSION for the special key once current reaches
                // NA_MIN_VERSION. Example: with target 2.50, current 2.00 and offered 3.00 the
                // result is true. Current equal to 2.50, or above the range, gives false.
                double currentVersionValue;
                double.TryParse(this.FirmwareVersion.Replace(StringDecoder.GetString(1701356509), string.Empty), out currentVersionValue);
                currentVersionValue /= 100;
                double lowerVersion = 0;
                double upperVersion = targetVersionValue;
                if (StringDecoder.GetString(1701361265).Equals(this.SelectedStationType.TypeKey) && currentVersionValue >= StationType.NA_MIN_VERSION)
                {
                    lowerVersion = StationType.NA_MIN_VERSION;
                    upperVersion = StationType.NA_CRYPT_START_VERSION;
                }

                if (currentVersionValue >= lowerVersion && currentVersionValue <= upperVersion)
                {
                    if (StringDecoder.GetString(1701361265).Equals(this.SelectedStationType.TypeKey) && actualVersionValue >= StationType.NA_MIN_VERSION && actualVersionValue <= StationType.NA_CRYPT_START_VERSION)
                    {
                        return false;
                    }

                    if (currentVersionValue != targetVersionValue && actualVersionValue > upperVersion)
                    {
                        return true;
                    }
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return false;
        }

        /// <summary>
        /// Decides whether the station may move to the offered version, parsing and scaling
        /// versions as IsUpgradeNeeded does. A current firmware equal to the fixed value, or
        /// matching the pattern, is always allowed.
        /// </summary>
        public bool CanUpgradeTo(string version, bool allowLabelVersion)
        {
            try
            {
                if (StringDecoder.GetString(1701361273).Equals(this.FirmwareVersion))
                {
                    return true;
                }

                if (Regex.IsMatch(this.FirmwareVersion, StringDecoder.GetString(1701361163)))
                {
                    return true;
                }

                double targetVersionValue;
                double.TryParse(this.SelectedStationType.DecryptTargetVersion.Replace(StringDecoder.GetString(1701356509), string.Empty), out targetVersionValue);
                targetVersionValue /= 100;
                double currentVersionValue;
                double.TryParse(this.FirmwareVersion.Replace(StringDecoder.GetString(1701356509), string.Empty), out currentVersionValue);
                currentVersionValue /= 100;
                // For an offered version matching the pattern, the move is allowed in three cases:
                // allowLabelVersion is set, current lies in the NA band for the special key, or
                // current is below target.
                if (Regex.IsMatch(version, StringDecoder.GetString(1701361163)))
                {
                    if (allowLabelVersion)
                    {
                        return true;
                    }

                    if (StringDecoder.GetString(1701361265).Equals(this.SelectedStationType.TypeKey) && currentVersionValue >= StationType.NA_MIN_VERSION && currentVersionValue <= StationType.NA_CRYPT_START_VERSION)
                    {
                        return true;
                    }

                    return currentVersionValue >= targetVersionValue ? false : true;
                }

                double actualVersionValue;
                double.TryParse(version.Replace(StringDecoder.GetString(1701356509), string.Empty), out actualVersionValue);
                actualVersionValue /= 100;

                // Blocks an offered version in the NA band for the special key when current is at
                // or above target but below NA_MIN_VERSION. Otherwise only a strictly higher
                // version is allowed: current 1.50 to offered 2.00 gives true, 2.00 to 2.00 gives
                // false.
                if (StringDecoder.GetString(1701361265).Equals(this.SelectedStationType.TypeKey) && actualVersionValue >= StationType.NA_MIN_VERSION && actualVersionValue <= StationType.NA_CRYPT_START_VERSION && currentVersionValue >= targetVersionValue && currentVersionValue < StationType.NA_MIN_VERSION)
                {
                    return false;
                }

                return currentVersionValue >= actualVersionValue ? false : true;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Routes a version to NewFirmwareVersion or FirmwareVersion; only FirmwareVersion is read
        /// by the two upgrade checks.
        /// </summary>
        public void AssignFirmwareVersion(bool isNewVersion, string version)
        {
            if (isNewVersion)
            {
                this.NewFirmwareVersion = version;
            }
            else
            {
                this.FirmwareVersion = version;
            }
        }

        /// <summary>
        /// Setting the text explicitly means Status follows the new type even when the old text was
        /// non-empty and would otherwise stay cached.
        /// </summary>
        public void ApplyStationStatus(StationViewModel.StatusType statusType)
        {
            StationStatusType = statusType;
            Status = GetStatusText(statusType);
        }

        public string GetStatusText(StationViewModel.StatusType statusType)
        {
            // The localization key is the enum type name, a decoded joining string and the member
            // name, for example StatusType, that string, then Success.
            return LocalizationResources.GetDisplayText(typeof(StationViewModel.StatusType).Name + StringDecoder.GetString(1701356509) + statusType.ToString());
        }

        /// <summary>
        /// Manual entries link editability to selection; setting Imported turns on credential
        /// editing.
        /// </summary>
        public enum RowEditState
        {
            Normal,
            Imported,
            Manual,
        }

        /// <summary>
        /// Each member name becomes part of the localization key in GetStatusText; None is the
        /// value a new entry starts with.
        /// </summary>
        public enum StatusType
        {
            None,
            InProcess,
            Available,
            AuthenticationFail,
            IncorrectStationType,
            NoResponse,
            Interrupted,
            Success,
            Failed,
            Abort,
            NoNeedToUpdate,
        }
    }
}
