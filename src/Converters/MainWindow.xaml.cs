/*
 * Start window that builds one station-list model and shares it with a MainWindow2 list view
 * hosted in contentHost. The model starts with one added station and the adapters from
 * NetworkAdapterContext. On load and on each language change, the window localizes its visual
 * tree, applies the display font and reapplies the station setup. The upgrade button opens
 * FirmwareUpgradeDialog; if that dialog reports an upgrade, a FirmwareUpdateWindow replaces the
 * list. Failures on load and on upgrade are logged and shown in an error dialog with the fallback
 * text.
 */
namespace Converters
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;
    using FirmwareUpgradeTool.Model;

    /// <summary>
    /// 起動画面。機器一覧、機器検索、ファームウェア更新、バージョン情報、表示言語を切り替える
    /// </summary>
    public sealed partial class MainWindow : Window
    {
        // 機器一覧のモデル
        private readonly StationListViewModel model;

        // 機器一覧画面
        private readonly MainWindow2 stationList;

        public MainWindow()
        {
            Logger.LogDebug("開始");

            InitializeComponent();

            model = new StationListViewModel()
            {
                Stations = new ObservableCollection<StationViewModel>(),
                NetworkAdapters = NetworkAdapterContext.NetworkAdapters,
                SelectedNetworkAdapter = NetworkAdapterContext.SelectedNetworkAdapter
            };
            model.AddStation();
            DataContext = model;

            // The list view gets this same model, so both work on one Stations collection. In this
            // window, only its callback enables or disables the upgrade button.
            stationList = new MainWindow2(model);
            stationList.SetCompletionCallback(canUpgrade => upgradeButton.IsEnabled = canUpgrade);
            contentHost.Content = stationList;

            languageComboBox.ItemsSource = NetworkAdapterContext.GetConfig().SupportLanguages;
            // FirstOrDefault gives null when no language is marked for display, which leaves the
            // box unselected. The handler is attached later, so this first selection does not
            // switch the language.
            languageComboBox.SelectedItem = NetworkAdapterContext.GetConfig().SupportLanguages.FirstOrDefault(x => x.IsDisplayLanguage);

            Loaded += OnLoaded;
            // The list button always restores the same list instance, so its state survives a view
            // switch. The search button builds a new AdapterSelectionView on every click.
            stationListButton.Click += (s, e) => contentHost.Content = stationList;
            networkSearchButton.Click += (s, e) => contentHost.Content = new AdapterSelectionView();
            upgradeButton.Click += OnUpgradeClick;
            aboutButton.Click += (s, e) => new AboutWindow() { Owner = this }.ShowDialog();
            languageComboBox.SelectionChanged += OnLanguageChanged;

            Logger.LogDebug("終了");
        }

        // 画面の文言を設定し、機器一覧の表示を更新する
        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            Logger.LogDebug("開始");

            try
            {
                LocalizationResources.LocalizeVisualTree(this);

                FontFamily = LocalizationResources.DisplayFont;

                stationList.ApplyStationSetup();
            }
            catch (Exception ex)
            {
                Logger.LogException(ex);

                new MessageDialog(MessageDialog.MessageDialogKind.Error, LocalizationResources.GetFallbackText(), true)
                { Owner = this }.ShowDialog();
            }
            finally
            {
                Logger.LogDebug("終了");
            }
        }

        // 表示言語を切り替える（設定は終了時に保存される）
        private void OnLanguageChanged(object sender, SelectionChangedEventArgs e)
        {
            var language = (Language)languageComboBox.SelectedItem;
            Logger.LogInfo("表示言語を切り替えます。 : " + language.CultureName);

            // The culture is switched before OnLoaded runs again, so LocalizeVisualTree reads
            // texts in the new language. The config change is only made in memory here.
            LocalizationResources.CurrentResource.SetCulture(language.CultureName);
            NetworkAdapterContext.GetConfig().SetDisplayLanguage(language.CultureName);
            OnLoaded(sender, e);
        }

        // ファームウェアを選択し、選択中の機器を更新する
        private void OnUpgradeClick(object sender, RoutedEventArgs e)
        {
            Logger.LogDebug("開始");

            try
            {
                Dictionary<string, FirmwareLoader> loaders;
                // The constructor assigns loaders, before the dialog is shown, from the selected
                // station types and the shared model.
                var dialog = new FirmwareUpgradeDialog(stationList.GetSelectedStationTypes(), model, out loaders) { Owner = this };
                dialog.ShowDialog();

                // The update window gets the stations left after RemoveUnselectedStations and the
                // same loaders that the dialog prepared.
                if (dialog.GetUpgrading())
                {
                    contentHost.Content = new FirmwareUpdateWindow(stationList.RemoveUnselectedStations(), loaders);
                }
            }
            catch (Exception ex)
            {
                Logger.LogException(ex);

                new MessageDialog(MessageDialog.MessageDialogKind.Error, LocalizationResources.GetFallbackText(), true)
                { Owner = this }.ShowDialog();
            }
            finally
            {
                Logger.LogDebug("終了");
            }
        }
    }
}
