/*
 * Hosts a StationUpgradeWindow inside this ModeView and wires the toolbar buttons and the adapter
 * combo box to it. The constructor stores the station list through SetResource, then builds the
 * upgrade view from GetResource, so both share one StationListViewModel that every handler below
 * reads and changes. A completion callback set from outside is passed to the upgrade view on
 * Loaded and invoked with false when the adapter changes. Each click handler detaches itself while
 * running, reattaches in finally, and reports any exception through an error MessageDialog instead
 * of letting it escape.
 */
using FirmwareUpgradeTool.Model;
using System;
using System.Collections.ObjectModel;
using System.Text;
using System.Windows;
using System.Windows.Controls;

namespace Converters
{
    /// <summary>
    /// MainWindow2.xaml の相互作用ロジック
    /// </summary>
    public sealed partial class MainWindow2 : ModeView
    {
        /// <summary>
        /// Supplied through SetCompletionCallback and null until then. It reaches the upgrade view
        /// only when OnLoad runs, so it must be set before the view loads.
        /// </summary>
        private Action<bool> completionCallback;

        /// <summary>
        /// Created once in the constructor and shown in contentHost; the start, stop, clear and
        /// adapter handlers all forward to it.
        /// </summary>
        private StationUpgradeWindow upgradeView;

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public MainWindow2(StationListViewModel stations)
        {
            Logger.LogDebug(StringDecoder.GetString(1701355623));

            InitializeComponent();

            // Must run before the upgrade view is built, because that constructor receives the
            // value GetResource() returns.
            SetResource(stations);

            upgradeView = new StationUpgradeWindow(GetResource());

            this.contentHost.Content = upgradeView;

            // Handlers are attached after InitializeComponent, because the named controls exist
            // only from that point.
            this.Loaded += new System.Windows.RoutedEventHandler(OnLoad);

            this.openFileButton.Click += new RoutedEventHandler(OnOpenConfigClick);

            this.clearButton.Click += new RoutedEventHandler(OnClearClick);

            this.startButton.Click += new RoutedEventHandler(OnStartClick);

            this.stopButton.Click += new RoutedEventHandler(OnStopClick);

            // Both OnLoad and this handler cast the combo box's selected item to NetworkAdapter.
            this.stationTypeComboBox.SelectionChanged += new SelectionChangedEventHandler(OnNetworkAdapterChanged);

            Logger.LogDebug("return");
        }


        public Action<bool> GetCompletionCallback()
        {
            return completionCallback;
        }

        public void SetCompletionCallback(Action<bool> action)
        {
            completionCallback = action;
        }

        public ObservableCollection<StationType> GetSelectedStationTypes()
        {
            Logger.LogDebug(StringDecoder.GetString(1701355623));

            // For each configured station type, checks whether any selected station uses that type
            // name. A match marks the type selected and adds it; the break stops a type from being
            // added twice when several stations share it. Results follow the config's order.
            // Example: stations A (type X, selected), B (type X, selected) and C (type Y,
            // unselected) give [X].
            ObservableCollection<StationType> selectedTypes = new ObservableCollection<StationType>();

            foreach (StationType stationType in NetworkAdapterContext.GetConfig().StationTypes)
            {
                foreach (StationViewModel station in GetResource().Stations)
                {
                    if (station.IsSelected && stationType.TypeName.Equals(station.StationTypeName))
                    {
                        // This changes the type object held by the NetworkAdapterContext config.
                        // Types with no selected station keep whatever IsSelected value they
                        // already had.
                        stationType.IsSelected = true;

                        selectedTypes.Add(stationType);
                        break;
                    }
                }
            }

            Logger.LogDebug("return");

            return selectedTypes;
        }

        public StationListViewModel RemoveUnselectedStations()
        {
            Logger.LogDebug(StringDecoder.GetString(1701355623));

            // Walks backwards so RemoveAt does not shift the indexes still to visit. A selected
            // station with an empty type name is first set to InProcess and then removed. Example:
            // [A selected, B unselected, C selected with no type] leaves [A], with A in InProcess.
            for (int i = GetResource().Stations.Count - 1; i >= 0; i--)
            {
                Logger.LogDebug(StringDecoder.GetString(1701362034) + i);

                if (GetResource().Stations[i].IsSelected)
                {
                    Logger.LogDebug(StringDecoder.GetString(1701361994));

                    GetResource().Stations[i].ApplyStationStatus(StationViewModel.StatusType.InProcess);
                }

                if (!GetResource().Stations[i].IsSelected || string.IsNullOrEmpty(GetResource().Stations[i].StationTypeName))
                {
                    Logger.LogDebug(StringDecoder.GetString(1701362080));

                    GetResource().Stations.RemoveAt(i);
                }
            }

            Logger.LogDebug("return");

            // Returns the shared list itself, trimmed in place, rather than a copy.
            return GetResource();
        }

        public void ApplyStationSetup()
        {
            Logger.LogDebug(StringDecoder.GetString(1701355623));

            try
            {
                // The default type name is a display text, so it depends on the culture active at
                // this call; any failure is logged and then rethrown to the caller.
                GetResource().SetDefaultStationTypeName(LocalizationResources.GetDisplayText(StringDecoder.GetString(1701362136)));

                GetResource().RefreshStationStatuses();
            }
            catch (Exception ex)
            {
                Logger.LogException(ex);

                throw ex;
            }
            finally
            {
                Logger.LogDebug("return");
            }
        }

        private void OnStopClick(object sender, RoutedEventArgs e)
        {
            Logger.LogDebug(StringDecoder.GetString(1701355623));

            try
            {
                // Removing a newly created delegate works because delegates compare equal by
                // target and method. The handler stays detached while the call runs, and finally
                // reattaches it even after the early return or an error, leaving one subscription.
                stopButton.Click -= new RoutedEventHandler(OnStopClick);

                // Applies the currently selected station type with false; OnStartClick makes the
                // same call with true.
                upgradeView.ApplyStationTypeSelection(GetResource().SelectedStationType, false);
                return;
            }
            catch (Exception ex)
            {
                Logger.LogException(ex);

                new MessageDialog(MessageDialog.MessageDialogKind.Error,
                                  LocalizationResources.GetFallbackText(), true)
                { Owner = System.Windows.Window.GetWindow(this), }.ShowDialog();
            }
            finally
            {
                stopButton.Click += new RoutedEventHandler(OnStopClick);

                Logger.LogDebug("return");
            }
        }

        private void OnStartClick(object sender, RoutedEventArgs e)
        {
            Logger.LogDebug(StringDecoder.GetString(1701355623));

            try
            {
                // Same detach, call and reattach pattern as OnStopClick.
                startButton.Click -= new RoutedEventHandler(OnStartClick);

                upgradeView.ApplyStationTypeSelection(GetResource().SelectedStationType, true);
                return;
            }
            catch (Exception ex)
            {
                Logger.LogException(ex);

                new MessageDialog(MessageDialog.MessageDialogKind.Error,
                                  LocalizationResources.GetFallbackText(), true)
                { Owner = System.Windows.Window.GetWindow(this), }.ShowDialog();
            }
            finally
            {
                startButton.Click += new RoutedEventHandler(OnStartClick);

                Logger.LogDebug("return");
            }
        }

        private void OnClearClick(object sender, RoutedEventArgs e)
        {
            Logger.LogDebug(StringDecoder.GetString(1701355623));

            try
            {
                clearButton.Click -= new RoutedEventHandler(OnClearClick);

                // Clicking clearButton calls StartUpgrade on the upgrade view.
                upgradeView.StartUpgrade();
                return;
            }
            catch (Exception ex)
            {
                Logger.LogException(ex);

                new MessageDialog(MessageDialog.MessageDialogKind.Error,
                                  LocalizationResources.GetFallbackText(), true)
                { Owner = System.Windows.Window.GetWindow(this), }.ShowDialog();
            }
            finally
            {
                clearButton.Click += new RoutedEventHandler(OnClearClick);

                Logger.LogDebug("return");
            }
        }

        private void OnOpenConfigClick(object sender, RoutedEventArgs e)
        {
            Logger.LogDebug(StringDecoder.GetString(1701355623));

            try
            {
                openFileButton.Click -= new RoutedEventHandler(OnOpenConfigClick);

                // Asks for confirmation first; any result other than Ok, including the close
                // button, cancels before the file dialog opens.
                MessageDialog dialog = new MessageDialog(
                                                MessageDialog.MessageDialogKind.Question,
                                                LocalizationResources.GetMessage(StringDecoder.GetString(1701361725)), true)
                { Owner = System.Windows.Window.GetWindow(this), };
                dialog.ShowDialog();

                if (dialog.GetDialogResult() != MessageDialog.MessageDialogResult.Ok)
                {
                    Logger.LogInfo("canceled");
                    return;
                }

                Microsoft.Win32.OpenFileDialog openFileDialog = new Microsoft.Win32.OpenFileDialog()
                {
                    Title = LocalizationResources.GetDisplayText(StringDecoder.GetString(1701361672)),
                    FilterIndex = 1,
                    Filter = "txt files(*.txt)|*.txt|All Files(*.*)|*.*"
                };

                // ShowDialog returns a nullable bool; comparing with true treats both false and
                // null as a cancel, which leaves the list untouched.
                if (openFileDialog.ShowDialog() == true)
                {
                    Logger.LogInfo("FileName=" + openFileDialog.FileName);

                    // The list is cleared before reading, so if the read fails it stays empty and
                    // the error dialog is shown.
                    GetResource().Stations.Clear();

                    ObservableCollection<StationViewModel> data;

                    if (StationFileReader.ReadStationFile(openFileDialog.FileName, out data) == false)
                    {
                        Logger.LogWarning("FAILED" + openFileDialog.FileName);

                        new MessageDialog(MessageDialog.MessageDialogKind.Error,
                                          LocalizationResources.GetMessage(StringDecoder.GetString(1701361911)), true)
                        { Owner = Window.GetWindow(this), }.ShowDialog();
                        return;
                    }
                    // Replaces the Stations collection object itself rather than copying into the
                    // old one, then AddStation is called on the new list.
                    GetResource().Stations = data;

                    GetResource().AddStation();

                    Logger.LogInfo("Opened:" + openFileDialog.FileName);
                }

            }
            catch (Exception ex)
            {
                Logger.LogException(ex);

                new MessageDialog(MessageDialog.MessageDialogKind.Error,
                                  LocalizationResources.GetFallbackText(), true)
                { Owner = System.Windows.Window.GetWindow(this), }.ShowDialog();
            }
            finally
            {
                openFileButton.Click += new RoutedEventHandler(OnOpenConfigClick);

                Logger.LogDebug("return");
            }
        }

        private void OnLoad(object sender, RoutedEventArgs e)
        {
            Logger.LogDebug(StringDecoder.GetString(1701355623));

            try
            {
                // Runs here because the visual tree exists once the view is loaded. It runs before
                // the two adapter texts are assigned, so those texts end up showing the adapter
                // values.
                LocalizationResources.LocalizeVisualTree(this);

                // The combo box is assumed to hold NetworkAdapter items. With nothing selected,
                // adapter is null and both texts are left empty.
                NetworkAdapter adapter = (NetworkAdapter)stationTypeComboBox.SelectedItem;

                stationTypeNameText.Text = adapter?.Ipv4Address();

                stationTypeDescriptionText.Text = adapter?.Subnet();

                // Forwards whatever callback is set at this moment; a callback set after Loaded
                // does not reach the upgrade view.
                upgradeView.SetCompletionCallback(GetCompletionCallback());
            }
            catch (Exception ex)
            {
                Logger.LogException(ex);

                new MessageDialog(MessageDialog.MessageDialogKind.Error,
                                  LocalizationResources.GetFallbackText(), true)
                { Owner = Window.GetWindow(this), }.ShowDialog();
            }
            finally
            {
                Logger.LogDebug("return");
            }
        }

        private void OnNetworkAdapterChanged(object sender, SelectionChangedEventArgs e)
        {
            Logger.LogDebug(StringDecoder.GetString(1701355623));

            try
            {
                // Selection changes raised before the view has loaded are ignored; OnLoad fills
                // the adapter texts at that point instead.
                if (this.IsLoaded == true)
                {
                    Logger.LogDebug("target");

                    NetworkAdapter adapter = (NetworkAdapter)stationTypeComboBox.SelectedItem;

                    // The new adapter is stored in the shared config first. Then the texts are
                    // refreshed, the completion callback is invoked with false, and the upgrade
                    // view is asked to apply status None.
                    NetworkAdapterContext.GetConfig().SetTargetNetworkAdapter(adapter);

                    stationTypeNameText.Text = adapter.Ipv4Address();

                    stationTypeDescriptionText.Text = adapter.Subnet();

                    GetCompletionCallback()?.Invoke(false);

                    upgradeView.ApplySelectedStatus(StationViewModel.StatusType.None);
                }
            }
            catch (Exception ex)
            {
                Logger.LogException(ex);

                new MessageDialog(MessageDialog.MessageDialogKind.Error,
                                  LocalizationResources.GetFallbackText(), true)
                { Owner = System.Windows.Window.GetWindow(this), }.ShowDialog();
            }
            finally
            {
                Logger.LogDebug("return");
            }
        }
    }
}
