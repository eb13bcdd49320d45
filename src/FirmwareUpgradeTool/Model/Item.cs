using System;
using System.Xml.Serialization;

namespace FirmwareUpgradeTool.Model
{
    /// <summary>
    /// 項目
    /// </summary>
    [XmlType("item")]
    [Serializable]
    public class Item
    {
        #region Properties

        /// <summary>
        /// キー
        /// </summary>
        [XmlAttribute("key")]
        public string Key { get; set; }

        /// <summary>
        /// 値
        /// </summary>
        [XmlAttribute("value")]
        public string Value { get; set; }

        #endregion
    }
}
