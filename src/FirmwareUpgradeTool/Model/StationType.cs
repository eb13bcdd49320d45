/*
 * Describes one station type read from XML attributes, plus two values kept only in memory: the
 * selection flag and the firmware file path. TypeName and FirmwareFileName raise PropertyChanged
 * only when the value actually changes. FirmwareFileName also runs the OnFirmwareFileNameChanged
 * callback before notifying.
 */
using System;
using System.Xml.Serialization;

namespace FirmwareUpgradeTool.Model
{
    /// <summary>
    /// 局種定義
    /// </summary>
    [XmlType("stationType")]
    [Serializable]
    public class StationType : NotifyPropertyChangedModelBase
    {
        #region Class constant

        public const string STATION_TYPE_ALL = "All";                   //全再送用局種を該当。
        public const string STATION_TYPE_IXW_MA = "IXW-MA";             //該当局種。
        public const double NA_MIN_VERSION = 9.0;                       //Naバージョン9が最低バージョン
        public const double NA_CRYPT_START_VERSION = 9.19;              //Naバージョン9.19から暗号化

        #endregion

        #region Properties

        /// <summary>
        /// 局種キー
        /// </summary>
        [XmlAttribute("typeKey")]
        public string TypeKey { get; set; }

        /// <summary>
        /// ファイル内キー
        /// </summary>
        [XmlAttribute("keyInFile")]
        public string KeyInFile { get; set; }

        /// <summary>
        /// 局種名称
        /// </summary>
        [XmlIgnore]
        private string typeName;

        /// <summary>
        /// 局種名称
        /// </summary>
        [XmlAttribute("typeName")]
        public string TypeName
        {
            get
            {
                return typeName;
            }
            set
            {
                // Equal strings are ignored, so listeners are not told of a change that did not
                // happen.
                if (value == typeName)
                {
                    return;
                }

                typeName = value;
                RaisePropertyChanged("TypeName");
            }
        }

        /// <summary>
        /// 復号対象バージョン
        /// </summary>
        [XmlAttribute("decryptTargetVersion")]
        public string DecryptTargetVersion { get; set; }

        /// <summary>
        /// ファイル内値
        /// </summary>
        [XmlAttribute("valueInFile")]
        public string ValueInFile { get; set; }

        /// <summary>
        /// 解凍
        /// </summary>
        [XmlAttribute("isNeedUnzip")]
        public bool IsNeedUnzip { get; set; }

        /// <summary>
        /// Not read from or written to XML.
        /// </summary>
        [XmlIgnore]
        public bool IsSelected { get; set; }

        /// <summary>
        /// ファームウェアファイル名
        /// </summary>
        [XmlIgnore]
        private string firmwareFileName;

        /// <summary>
        /// ファームウェアファイル名
        /// </summary>
        [XmlIgnore]
        public string FirmwareFileName
        {
            get
            {
                return firmwareFileName;
            }
            set
            {
                // Unchanged values return early, so neither the callback nor the notification
                // runs.
                if (value == firmwareFileName)
                {
                    return;
                }

                firmwareFileName = value;
                // Invoked without a null check, so a handler must be assigned before
                // FirmwareFileName is set to a new value. Otherwise a NullReferenceException is
                // thrown and PropertyChanged is not raised.
                OnFirmwareFileNameChanged();
                RaisePropertyChanged("FirmwareFileName");
            }
        }

        /// <summary>
        /// ファームウェアファイル名変更時の処理
        /// </summary>
        [XmlIgnore]
        public Action OnFirmwareFileNameChanged { get; set; }

        #endregion
    }
}
