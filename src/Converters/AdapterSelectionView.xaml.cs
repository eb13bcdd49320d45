/*
 * Lets the user pick a network adapter and runs a station search against it. The constructor
 * builds one StationListViewModel from the shared adapter list. It hands that instance to this
 * view as DataContext and to an embedded StationSearchWindow, so both bind to the same object.
 * Loading, a combo-box change and the confirm button each call StartStationSearch. A combo-box
 * change also stores the new adapter in the shared config and refreshes the address and subnet
 * text. Each handler logs entry and exit and turns any exception into a modal error dialog owned
 * by the enclosing window.
 */
namespace Converters
{
    using System;
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;

    public sealed partial class AdapterSelectionView : ModeView
    {
        /// <summary>
        /// Created by the field initializer before the constructor body runs, so it already exists
        /// when the constructor gives it the resource and places it in contentHost.
        /// </summary>
        private StationSearchWindow stationSearchWindow = new StationSearchWindow(null);

        public AdapterSelectionView()
        {
            Logger.LogDebug(StringDecoder.GetString(1701355623));
            InitializeComponent();
            // Stations starts empty; the initial selection is the first adapter flagged
            // IsSelected, or null when none is.
            this.SetResource(new StationListViewModel()
            {
                Stations = new System.Collections.ObjectModel.ObservableCollection<StationViewModel>(),
                NetworkAdapters = NetworkAdapterContext.NetworkAdapters,
                SelectedNetworkAdapter = NetworkAdapterContext.NetworkAdapters.FirstOrDefault(networkAdapter => networkAdapter.IsSelected)
            });
            // Passes the same view-model instance rather than a new one, so both controls read and
            // write one object.
            this.stationSearchWindow.SetResource(this.GetResource());
            this.contentHost.Content = stationSearchWindow;

            this.DataContext = this.GetResource();
            this.Loaded += OnLoaded;
            this.adapterComboBox.SelectionChanged += OnAdapterSelectionChanged;
            this.confirmButton.Click += OnConfirmButtonClick;
            Logger.LogDebug(StringDecoder.GetString(1701356213));
        }

        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            Logger.LogDebug(StringDecoder.GetString(1701355623));
            try
            {
                // Localizes first, then fills the address and subnet labels from whatever adapter
                // the combo box holds once bindings have run.
                LocalizationResources.LocalizeVisualTree(this);
                var selectedNetworkAdapter = (NetworkAdapter)adapterComboBox.SelectedItem;
                this.friendlyNameText.Text = selectedNetworkAdapter.Ipv4Address();
                this.descriptionText.Text = selectedNetworkAdapter.Subnet();
                this.stationSearchWindow.StartStationSearch();
            }
            catch (Exception ex)
            {
                Logger.LogException(ex);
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

        private void OnAdapterSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            Logger.LogDebug(StringDecoder.GetString(1701355623));
            try
            {
                // SelectionChanged can fire while bindings set the initial selection; before load
                // it is ignored, because OnLoaded fills the labels and starts the search itself.
                if (this.IsLoaded)
                {
                    Logger.LogDebug(StringDecoder.GetString(1701362464));
                    this.stationSearchWindow.StartStationSearch();
                    var selectedNetworkAdapter = (NetworkAdapter)adapterComboBox.SelectedItem;
                    // The search is restarted before the new adapter is written to the config
                    // object that NetworkAdapterContext.GetConfig returns.
                    NetworkAdapterContext.GetConfig().SetTargetNetworkAdapter(selectedNetworkAdapter);
                    this.friendlyNameText.Text = selectedNetworkAdapter.Ipv4Address();
                    this.descriptionText.Text = selectedNetworkAdapter.Subnet();
                }
            }
            catch (Exception ex)
            {
                Logger.LogException(ex);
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

        private void OnConfirmButtonClick(object sender, RoutedEventArgs e)
        {
            Logger.LogDebug(StringDecoder.GetString(1701355623));
            try
            {
                // Only restarts the search; the selected adapter and config are left as they are.
                stationSearchWindow.StartStationSearch();
            }
            catch (Exception ex)
            {
                Logger.LogException(ex);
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
    }
}
