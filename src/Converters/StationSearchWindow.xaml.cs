/*
 * Shows a grid of stations and fills it from a network scan. StartStationSearch clears the grid
 * and the resource's Stations list, opens a modal progress dialog and runs StartScan on a
 * background thread. OnStationFound appends each found station to both lists. OnScanFinished lets
 * the dialog be closed, after which the dialog is closed and the thread stopped.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace Converters
{
    public sealed partial class StationSearchWindow : NetworkScanner
    {
        /// <summary>
        /// The resource is optional. When one is given, it becomes both the base resource and the
        /// grid's DataContext; otherwise neither is set.
        /// </summary>
        public StationSearchWindow(StationListViewModel resource = null)
        {
            Logger.LogDebug(StringDecoder.GetString(1701355623));

            InitializeComponent();
            if (resource != null)
            {
                SetResource(resource);
                // The grid shows the resource's stations.
                DataContext = resource;
            }

            Logger.LogDebug(StringDecoder.GetString(1701356213));
        }

        /// <summary>
        /// Keeps the resource's Stations list and the grid's Items in step by adding the station to
        /// the end of both.
        /// </summary>
        protected override void OnStationFound(StationViewModel station)
        {
            Logger.LogDebug(StringDecoder.GetString(1701355623));
            Logger.LogDebug("DATAGRIDに行データを追加します。");

            //常に最尾（最先頭ではなく）に追加します。
            GetResource().Stations.Add(station);
            this.stationDataGrid.Items.Add(station);
            this.stationDataGrid.ScrollIntoView(station);

            Logger.LogDebug(StringDecoder.GetString(1701356213));
        }

        /// <summary>
        /// Called when the scan ends. It only enables closing the progress dialog, and does nothing
        /// if no dialog is open.
        /// </summary>
        protected override void OnScanFinished()
        {
            Logger.LogDebug(StringDecoder.GetString(1701355623));
            //ダイアログを操作できる状態にする
            if (this.ProgressDialog != null)
            {
                Logger.LogInfo("Forced termination flag ON.");
                this.ProgressDialog.GetOperationState().CanCloseDialog = true;
            }

            Logger.LogDebug(StringDecoder.GetString(1701356213));
        }

        /// <summary>
        /// 発呼局探索一覧を初期化
        /// </summary>
        public void StartStationSearch()
        {
            Logger.LogDebug(StringDecoder.GetString(1701355623));

            System.Threading.Thread scanThread = null;

            try
            {
                // Without a selected network adapter, nothing is cleared and no scan starts.
                if (GetResource().SelectedNetworkAdapter == null)
                {
                    Logger.LogDebug(StringDecoder.GetString(1701362197));
                }
                else
                {
                    // 必ずListPageを表示するタイミングで一覧を初期化する
                    this.stationDataGrid.ItemsSource = null;
                    // ItemsSource is cleared first because WPF rejects changes to Items while
                    // ItemsSource is set. OnStationFound relies on this when it adds rows through
                    // Items.
                    this.stationDataGrid.Items.Clear();
                    this.stationDataGrid.Items.Refresh();
                    GetResource().Stations.Clear();

                    //show Initializing dialog
                    ProgressDialogModel progressModel = new ProgressDialogModel
                    {
                        ProcessingMessage = LocalizationResources.GetMessage(StringDecoder.GetString(1701362283)),
                        IsShowProgressBar = false
                    };
                    this.ProgressDialog = new ProgressDialog(progressModel)
                    {
                        Owner = Window.GetWindow(this) //msg先
                    };
                    this.ProgressDialog.SetCancelCallback(dialog =>
                    {
                    });
                    //intialize flag
                    SupportTool.Commons.SSCommon.IsProcessCancel = false;

                    scanThread = new System.Threading.Thread(StartScan)
                    {
                        IsBackground = true
                    };
                    scanThread.Start();

                    // Blocks the UI thread until the dialog closes; the finally block then closes
                    // it and stops the scan thread.
                    this.ProgressDialog.ShowDialog();
                }
            }
            catch (Exception e)
            {
                Logger.LogException(e);
                // Rethrows after logging, and the finally block still closes the dialog and stops
                // the thread.
                throw e;
            }
            finally
            {
                //終了時にダイアログを閉じる
                if (this.ProgressDialog != null)
                {
                    this.ProgressDialog.Close();
                    this.ProgressDialog = null;
                }

                //指定したスレッドを強制終了
                if (scanThread != null)
                {
                    scanThread.Abort();
                    scanThread = null;
                }

                Logger.LogDebug(StringDecoder.GetString(1701356213));
            }
        }
    }
}
