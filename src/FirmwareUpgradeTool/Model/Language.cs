using System;
using System.Xml.Serialization;

namespace FirmwareUpgradeTool.Model
{
    /// <summary>
    /// 言語
    /// </summary>
    [XmlType("language")]
    [Serializable]
    public class Language
    {
        #region Properties

        /// <summary>
        /// カルチャ名
        /// </summary>
        [XmlAttribute("cultureName")]
        public string CultureName { get; set; }

        /// <summary>
        /// 名前（日本語）
        /// </summary>
        [XmlAttribute("japaneseName")]
        public string JapaneseName { get; set; }

        /// <summary>
        /// 名前（ネイティブ）
        /// </summary>
        [XmlAttribute("nativeName")]
        public string NativeName { get; set; }

        /// <summary>
        /// リソースの表示判定
        /// </summary>
        [XmlAttribute("isDisplaylanguage")]
        public Boolean IsDisplayLanguage { get; set; }
        #endregion

    }
}
