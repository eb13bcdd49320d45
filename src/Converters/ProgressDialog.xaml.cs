/*
 * Shows a borderless, draggable modal progress window bound to a ProgressDialogModel, and lets the
 * model decide when it closes. The constructor registers OnCanCloseDialogChanged as the model's
 * callback, so whichever thread raises it closes the window through the Dispatcher. Pressing
 * Cancel does one of two things. When IsShowCanceling is set it switches the display to the
 * model's canceling message. Otherwise it calls the action given through SetCancelCallback.
 * Handler exceptions are logged and shown in an error dialog.
 */
namespace Converters
{
    using System;
    using System.Threading;
    using System.Windows;
    using System.Windows.Input;

    public sealed partial class ProgressDialog : DialogWindowBase
    {
        private ProgressDialogModel operationState;

        /// <summary>
        /// Optional; when it is null, a cancel click without IsShowCanceling only sets
        /// IsCancelClicked.
        /// </summary>
        private Action<ProgressDialog> cancelCallback;

        public ProgressDialog(ProgressDialogModel dataContext = null)
        {
            Logger.LogDebug(StringDecoder.GetString(1701355623));
            InitializeComponent();
            this.ShowTitleBar(false);
            // The callback property is set on dataContext directly, so a model has to be passed
            // here for the constructor to complete.
            dataContext.OnCanCloseDialogChanged = OnCanCloseDialogChanged;
            this.SetOperationState(dataContext);
            this.DataContext = this.GetOperationState();
            this.cancelButton.Click += OnCancelButtonClick;
            this.MouseDown += OnWindowMouseDown;
            Logger.LogDebug(StringDecoder.GetString(1701356213));
        }

        public ProgressDialogModel GetOperationState()
        {
            return this.operationState;
        }

        public void SetOperationState(ProgressDialogModel value)
        {
            this.operationState = value;
        }

        public Action<ProgressDialog> GetCancelCallback()
        {
            return this.cancelCallback;
        }

        public void SetCancelCallback(Action<ProgressDialog> value)
        {
            this.cancelCallback = value;
        }

        private void OnWindowMouseDown(object sender, MouseButtonEventArgs e)
        {
            Logger.LogDebug(StringDecoder.GetString(1701355623));
            try
            {
                // Only a left-button press starts DragMove, which is how the window is moved with
                // its title bar hidden.
                if (e.ChangedButton == MouseButton.Left)
                    this.DragMove();
            }
            catch (Exception e2)
            {
                Logger.LogException(e2);
                new MessageDialog(MessageDialog.MessageDialogKind.Error, LocalizationResources.GetFallbackText(), true)
                {
                    Owner = Window.GetWindow(this)
                }.ShowDialog();
            }
            finally
            {
                Logger.LogDebug(StringDecoder.GetString(1701356213));
            }
        }

        private void OnCancelButtonClick(object sender, RoutedEventArgs e)
        {
            Logger.LogDebug(StringDecoder.GetString(1701355623));
            try
            {
                // Unhooks itself first, so later clicks cannot run the cancel path a second time.
                this.cancelButton.Click -= OnCancelButtonClick;
                this.GetOperationState().IsCancelClicked = true;
                // In this branch the button is hidden and the canceling message replaces the
                // processing message; the cancel callback is not called.
                if (this.GetOperationState().IsShowCanceling)
                {
                    Logger.LogDebug(StringDecoder.GetString(1701359898));
                    this.GetOperationState().ProcessingMessage = this.GetOperationState().CancelingMessage;
                    this.cancelButton.Visibility = Visibility.Collapsed;
                }
                else
                {
                    Logger.LogDebug(StringDecoder.GetString(1701359992));
                    this.GetCancelCallback()?.Invoke(this);
                }
            }
            catch (Exception e2)
            {
                Logger.LogException(e2);
                new MessageDialog(MessageDialog.MessageDialogKind.Error, LocalizationResources.GetFallbackText(), true)
                {
                    Owner = Window.GetWindow(this)
                }.ShowDialog();
            }
            finally
            {
                Logger.LogDebug(StringDecoder.GetString(1701356213));
            }
        }

        private void OnCanCloseDialogChanged()
        {
            Logger.LogInfo(StringDecoder.GetString(1701360011));
            // Dispatcher.Invoke runs the close on the UI thread and blocks the calling thread
            // until it finishes, sleep included.
            this.Dispatcher.Invoke(new Action(() =>
            {
                Logger.LogDebug(StringDecoder.GetString(1701360102));
                if (this.GetOperationState().IsShowProgressBar)
                {
                    Logger.LogDebug(StringDecoder.GetString(1701360069));
                    // The sleep runs on the UI thread. The window therefore stays up, without
                    // responding, for 500 ms when a progress bar is shown and about 1 ms otherwise
                    // before Close.
                    Thread.Sleep(500);
                }
                else
                {
                    Logger.LogDebug(StringDecoder.GetString(1701359653));
                    Thread.Sleep(1);
                }

                this.Close();
            }));
        }
    }
}
