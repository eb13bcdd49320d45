/*
 * Holds the app-wide localization state: static tables of display texts and messages keyed by
 * culture name, a display font, and one shared instance exposed as CurrentResource. SetCulture
 * switches the LocalizedStrings culture and picks the font. GetDisplayText and GetMessage then
 * look up entries in the table for whatever culture LocalizedStrings currently reports, so lookups
 * only reflect a new culture after SetCulture has run. LocalizeVisualTree walks a WPF element tree
 * and fills named buttons, text blocks and combo box hints from GetDisplayText, using each
 * control's Name as the lookup key.
 */
using System;
using System.Collections.Generic;
using System.Text;
using FirmwareUpgradeTool.Model;
using System.Windows.Media;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using MaterialDesignThemes.Wpf;
using System.Globalization;
using System.Resources;


namespace Converters
{
    /// <summary>
    /// LocalizationResources
    /// </summary>
    public sealed class LocalizationResources : INotifyPropertyChanged
    {
        /// <summary>
        /// Per-instance object returned by the Resources property; being readonly, the same object
        /// is handed out for the lifetime of the instance.
        /// </summary>
        private readonly LocalizedStrings _resources = new LocalizedStrings();

        /// <summary>
        /// Display texts per culture, keyed by the Name of the current LocalizedStrings culture;
        /// when null or missing that culture, GetDisplayText returns an empty string.
        /// </summary>
        public static Dictionary<string, ResourceDocument> DisplayMembers { get; set; }

        /// <summary>
        /// Messages per culture, keyed the same way as DisplayMembers; when null or missing the
        /// culture, GetMessage falls back to GetFallbackText.
        /// </summary>
        public static Dictionary<string, ResourceDocument> Messages { get; set; }

        /// <summary>
        /// Font applied by MessageDialog when it loads; null until SetCulture has completed once.
        /// </summary>
        public static FontFamily DisplayFont { get; set; }

        /// <summary>
        /// Single shared instance, created when the class is first used and exposed through
        /// CurrentResource.
        /// </summary>
        private static readonly LocalizationResources _currentResource = new LocalizationResources();

        public static LocalizationResources CurrentResource
        {
            get { return _currentResource; }
        }


        public LocalizedStrings Resources
        {
            get
            {
                return _resources;
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        private void OnPropertyChanged(string propertyName)
        {
            // With no handler attached, raising the notification does nothing.
            if (this.PropertyChanged != null)
            {
                this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }


        public void SetCulture(string cultureName)
        {
            try
            {
                // GetCultureInfo throws for an unknown culture name; any exception here is
                // rethrown as ConfigException with the name appended, so DisplayFont keeps its
                // previous value on failure.
                LocalizedStrings.SetCulture(System.Globalization.CultureInfo.GetCultureInfo(cultureName));

                // Raised before the font is chosen, so a handler that reads DisplayFont at this
                // point still sees the previous font.
                OnPropertyChanged("Chuni");

                // The comparison ignores case, so "ZH-HANS" also selects the first font; any other
                // name, including other Chinese cultures such as "zh-Hant", gets the second.
                if (!string.IsNullOrEmpty(cultureName) && "zh-Hans".Equals(cultureName, StringComparison.OrdinalIgnoreCase))
                {
                    DisplayFont = new FontFamily("Chuni.ttf");
                }
                else
                {
                    DisplayFont = new FontFamily("M PLUS Code Latin");
                }
            }
            catch (Exception ex)
            {
                throw new ConfigException("Failed to set local culture for " + cultureName, ex);
            }
        }


        /// <summary>
        /// Automatically sets text for all buttons, combo boxes and text blocks with resource keys
        /// as their names.
        /// </summary>
        /// <param name="parent"></param>
        public static void LocalizeVisualTree(DependencyObject parent)
        {
            // Recurses depth-first: each child is localized before its own children are visited,
            // and an element that matches several checked types is handled by each matching
            // branch. An exception from a nested call is wrapped in ConfigException again at every
            // level above it.
            try
            {
                // Only the visual tree is walked, and template-generated children exist only after
                // templates are applied; this is why the callers run it from Loaded handlers.
                for (int i = 0; i < VisualTreeHelper.GetChildrenCount(parent); i++)
                {
                    DependencyObject child = VisualTreeHelper.GetChild(parent, i);

                    if (child is Button)
                    {
                        SetLocalizedTextForButton(child as Button);
                    }

                    if (child is TextBlock)
                    {
                        SetLocalizedTextForTextBlock(child as TextBlock);
                    }

                    if (child is ComboBox)
                    {
                        SetLocalizedTextForComboBox(child as ComboBox);
                    }

                    if (VisualTreeHelper.GetChildrenCount(child) > 0)
                    {
                        LocalizeVisualTree(child);
                    }
                }
            }
            catch (Exception ex)
            {
                throw new ConfigException(StringDecoder.GetString(1701358230), ex);
            }
        }

        private static void SetLocalizedTextForButton(Button button)
        {
            // Controls without a Name are skipped. A Tag equal to one fixed StringDecoder value
            // opts the button out entirely; a Tag equal to another puts the text into ToolTip and
            // leaves Content untouched. Equals only matches when Tag is a string with the same
            // value.
            if (!string.IsNullOrEmpty(button.Name))
            {
                // Content
                if (button.Tag == null || !StringDecoder.GetString(1701358304).Equals(button.Tag))
                {
                    if (button.Tag != null && StringDecoder.GetString(1701358281).Equals(button.Tag))
                    {
                        button.ToolTip = GetDisplayText(button.Name);
                    }
                    else
                    {
                        button.Content = GetDisplayText(button.Name);
                    }
                }
            }
        }

        private static void SetLocalizedTextForComboBox(ComboBox comboBox)
        {
            // Sets the Material Design hint rather than the selection, using the same opt-out Tag
            // rule as buttons.
            if (!string.IsNullOrEmpty(comboBox.Name))
            {
                // HintAssist.
                if (comboBox.Tag == null || !StringDecoder.GetString(1701358304).Equals(comboBox.Tag))
                {
                    HintAssist.SetHint(comboBox, GetDisplayText(comboBox.Name));
                }
            }
        }

        private static void SetLocalizedTextForTextBlock(TextBlock textBlock)
        {
            // A name missing from the table blanks the text, because GetDisplayText returns an
            // empty string rather than null.
            if (!string.IsNullOrEmpty(textBlock.Name))
            {
                // Text
                if (textBlock.Tag == null || !StringDecoder.GetString(1701358304).Equals(textBlock.Tag))
                {
                    textBlock.Text = GetDisplayText(textBlock.Name);
                }
            }
        }

        /// <summary>
        /// Gets display members.
        /// </summary>
        /// <param name="key"></param>
        /// <returns></returns>
        public static string GetDisplayText(string key)
        {
            string value = null;

            // Looks up the current culture's table and takes the first item whose Key equals key,
            // compared ordinally and case-sensitively. A missing table, culture, item list or key,
            // or an empty value, all yield string.Empty, never null. Example: with culture "ja-JP"
            // and an item keyed "startButton", GetDisplayText("startButton") returns that item's
            // Value.
            if (DisplayMembers != null && DisplayMembers.ContainsKey(LocalizedStrings.GetCulture().Name))
            {
                value = DisplayMembers[LocalizedStrings.GetCulture().Name].Items?
                            .Find(item => item.Key.Equals(key))?
                            .Value;
            }

            if (string.IsNullOrEmpty(value))
            {
                value = string.Empty;
            }
            return value;
        }


        /// <summary>
        /// Gets error message.
        /// </summary>
        /// <param name="messageKey"></param>
        /// <returns></returns>
        public static string GetMessage(string messageKey)
        {
            // A null or empty key returns the fallback without reading the tables.
            if (string.IsNullOrEmpty(messageKey))
            {
                return GetFallbackText();
            }

            string value = null;

            // Same lookup as GetDisplayText but over Messages; an unknown key or an empty value
            // yields the fallback error text instead of an empty string.
            if (Messages != null && Messages.ContainsKey(LocalizedStrings.GetCulture().Name))
            {
                value = Messages[LocalizedStrings.GetCulture().Name].Items?
                            .Find(message => message.Key.Equals(messageKey))?
                            .Value;
            }

            if (string.IsNullOrEmpty(value))
            {
                value = GetFallbackText();
            }
            return value;
        }

        /// <summary>
        /// Gets unexpected error message.
        /// </summary>
        /// <returns></returns>
        public static string GetFallbackText()
        {
            // Reads LocalizedStrings rather than Messages, so it returns text even when Messages
            // is null.
            return LocalizedStrings.UnexpectedErrorMessage();
        }
    }
}
