/*
 * Shows a modal message box with a layout chosen by MessageDialogKind: error and information show
 * a single close button, and question shows primary and secondary buttons. Each button records a
 * MessageDialogResult and closes the window, and callers read it with GetDialogResult after
 * ShowDialog returns. On load the dialog optionally localizes its own visual tree and applies
 * LocalizationResources.DisplayFont. A separate Loaded handler assigns the message text.
 */
using System;
using System.Windows;

namespace Converters
{
    /// <summary>
    /// MessageDialog.xaml の相互作用ロジック
    /// </summary>
    public sealed partial class MessageDialog : DialogWindowBase
    {
        /// <summary>
        /// Outcome recorded by the buttons: Ok from primary, Cancel from secondary, Close from the
        /// close button. It is None from construction until a button or SetDialogResult changes it.
        /// </summary>
        public enum MessageDialogResult
        {
            None = 0,
            Ok = 1,
            Cancel = 2,
            Close = 3
        }

        public enum MessageDialogKind
        {
            Error = 0,
            Question = 1,
            Information = 2
        }

        private MessageDialogResult dialogResult;

        /// <summary>
        /// When false, OnLoaded skips localizing the tree but still applies the display font.
        /// </summary>
        private bool localizeEnabled;

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public MessageDialog(MessageDialogKind kind, string message, bool localize = true)
        {
            Logger.LogDebug(StringDecoder.GetString(1701355623));

            InitializeComponent();

            ShowTitleBar(false);

            // Starting at None means a dialog closed without any of its buttons reports None,
            // which callers such as OnOpenConfigClick treat as a cancel.
            SetDialogResult(MessageDialogResult.None);

            SetLocalizeEnabled(localize);

            primaryButton.Click += new RoutedEventHandler(OnPrimaryClick);

            secondaryButton.Click += new RoutedEventHandler(OnSecondaryClick);

            closeButton.Click += new RoutedEventHandler(OnCloseClick);

            // Each kind sets all six visibilities explicitly, so the layout does not depend on
            // XAML defaults. A value outside the enum matches no case and leaves those defaults in
            // place.
            switch (kind)
            {
                case MessageDialogKind.Error:
                    Logger.LogDebug(StringDecoder.GetString(1701359626));
                    errorIcon.Visibility = Visibility.Visible;
                    questionIcon.Visibility = Visibility.Collapsed;
                    infoIcon.Visibility = Visibility.Collapsed;
                    primaryButton.Visibility = Visibility.Collapsed;
                    secondaryButton.Visibility = Visibility.Collapsed;
                    closeButton.Visibility = Visibility.Visible;
                    break;
                case MessageDialogKind.Question:
                    Logger.LogDebug(StringDecoder.GetString(1701359728));
                    errorIcon.Visibility = Visibility.Collapsed;
                    questionIcon.Visibility = Visibility.Visible;
                    infoIcon.Visibility = Visibility.Collapsed;
                    primaryButton.Visibility = Visibility.Visible;
                    secondaryButton.Visibility = Visibility.Visible;
                    closeButton.Visibility = Visibility.Collapsed;
                    break;
                case MessageDialogKind.Information:
                    Logger.LogDebug(StringDecoder.GetString(1701359711));
                    errorIcon.Visibility = Visibility.Collapsed;
                    questionIcon.Visibility = Visibility.Collapsed;
                    infoIcon.Visibility = Visibility.Visible;
                    primaryButton.Visibility = Visibility.Collapsed;
                    secondaryButton.Visibility = Visibility.Collapsed;
                    closeButton.Visibility = Visibility.Visible;
                    break;
            }

            // Set once loaded, after OnLoaded, so that the localization does not blank the message.
            Loaded += (s, e) => messageText.Text = message;

            // When localization is enabled, LocalizeVisualTree may later replace this content with
            // the table text for the button's Name, unless the button's Tag opts it out.
            primaryButton.Content = LocalizedStrings.OkButtonText();

            Logger.LogDebug("return");
        }

        public MessageDialogResult GetDialogResult()
        {
            return dialogResult;
        }

        public void SetDialogResult(MessageDialogResult result)
        {
            dialogResult = result;
        }

        private bool IsLocalizeEnabled()
        {
            return localizeEnabled;
        }

        private void SetLocalizeEnabled(bool enabled)
        {
            localizeEnabled = enabled;
        }

        protected override void OnLoaded(object sender, RoutedEventArgs e)
        {
            Logger.LogDebug(StringDecoder.GetString(1701355623));

            try
            {
                // Errors here are only logged, so a failure in localizing or setting the font
                // still lets the dialog show.
                if (IsLocalizeEnabled())
                {
                    LocalizationResources.LocalizeVisualTree(this);
                }

                // Applied whether or not localization is enabled.
                this.FontFamily = LocalizationResources.DisplayFont;
            }
            catch (Exception ex)
            {
                Logger.LogException(ex);
            }
            finally
            {
                Logger.LogDebug("return");
            }
        }

        private void OnPrimaryClick(object sender, RoutedEventArgs e)
        {
            Logger.LogDebug(StringDecoder.GetString(1701355623));

            try
            {
                // Detaches itself before closing so that a second click cannot record another
                // result. Unlike the MainWindow2 handlers it is never reattached, because the
                // window closes.
                primaryButton.Click -= new RoutedEventHandler(OnPrimaryClick);

                SetDialogResult(MessageDialogResult.Ok);

                Close();
            }
            catch (Exception ex)
            {
                Logger.LogException(ex);
            }
            finally
            {
                Logger.LogDebug("return");
            }
        }

        private void OnSecondaryClick(object sender, RoutedEventArgs e)
        {
            Logger.LogDebug(StringDecoder.GetString(1701355623));

            try
            {
                // Same as OnPrimaryClick but records Cancel.
                secondaryButton.Click -= new RoutedEventHandler(OnSecondaryClick);

                SetDialogResult(MessageDialogResult.Cancel);

                Close();
            }
            catch (Exception ex)
            {
                Logger.LogException(ex);
            }
            finally
            {
                Logger.LogDebug("return");
            }
        }

        private void OnCloseClick(object sender, RoutedEventArgs e)
        {
            Logger.LogDebug(StringDecoder.GetString(1701355623));

            try
            {
                // Same as OnPrimaryClick but records Close; this is the only button shown for
                // Error and Information dialogs.
                closeButton.Click -= new RoutedEventHandler(OnCloseClick);

                SetDialogResult(MessageDialogResult.Close);

                Close();
            }
            catch (Exception ex)
            {
                Logger.LogException(ex);
            }
            finally
            {
                Logger.LogDebug("return");
            }
        }
    }
}
