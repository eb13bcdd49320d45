/*
 * Finds devices on the network in up to two phases and passes each reply to overridable hooks.
 * StartScan starts a thread running SearchEquipment, which sends a UDP broadcast from the selected
 * adapter and starts ReceiveSearchResponses. That thread walks reply indices from 0, with
 * WaitForTerminalResponse polling MainDataList.TerminalSearchRecieve and handing each known
 * station to OnStationFound on the UI thread. The loops coordinate through the shared
 * _searchCompleted flag, which is cleared before each phase and set in finally blocks.
 * ApplyStatus, ApplySelectedStatus and ScrollToItem work on GetResource().Stations and a DataGrid
 * independently of the scan.
 */
using System.Windows.Controls;
using System.Collections.Generic;
using FirmwareUpgradeTool.Model;
using System;
using System.Windows;
using System.Threading;
using System.Net.Sockets;
using SupportTool.Commons;
using SupportTool.Transmissions;
using SupportTool.ConfigFiles;
using Converters;

// 機器検索処理
public class NetworkScanner : ModeView
{
    // 処理中ダイアログ
    protected ProgressDialog ProgressDialog;
    // 機器検索の同期処理完了
    private bool _searchCompleted;
    // 中断
    protected bool IsAborted;
    // 検索処理終了
    protected bool IsScanFinished;
    // IPv6での検索中
    protected bool IsSecondPhase;
    // インデックス別の機器一覧
    protected Dictionary<int, StationViewModel> StationsByIndex = new Dictionary<int, StationViewModel>();
    // IPv4での検索を行うか
    protected bool IsFirstPhaseEnabled = true;

    /// <summary>
    ///     DataGrid にスクロールして表示します。
    /// </summary>
    /// <param name="dataGrid">DataGrid のインスタンス</param>
    /// <param name="index">行インデックス</param>
    /// <param name="columnIndex">カラムインデックス(Null の時は、先頭行を表示)</param>
    public virtual void ScrollToItem(DataGrid dataGrid, int index, int? columnIndex)
    {
        Logger.LogDebug("開始");

        try
        {
            // Items[index] throws for a row outside the grid; the catch logs and rethrows it, so
            // callers must pass an existing row.
            object item = dataGrid.Items[index];

            // With no column given, only the row is scrolled into view. With a column index,
            // Columns[columnIndex] must exist, and the view also scrolls horizontally to that
            // cell.
            if (!columnIndex.HasValue)
            {
                Logger.LogDebug("scrollIntoView not columnIndex index: " + index);
                dataGrid.ScrollIntoView(item);
            }
            else
            {
                Logger.LogDebug("scrollIntoView index: " + index + ", columnIndex : " + columnIndex);
                DataGridColumn column = dataGrid.Columns[columnIndex.Value];
                dataGrid.ScrollIntoView(item, column);
            }
            return;
        }
        catch (Exception ex)
        {
            Logger.LogException(ex);
            throw ex;
        }
        finally
        {
            Logger.LogDebug("終了");
        }
    }

    // <param>からステータスを全てそろえる処理
    public virtual void ApplySelectedStatus(StationViewModel.StatusType type)
    {
        Logger.LogDebug("開始");

        try
        {
            // Only selected stations change. With three stations selected as true, false, true,
            // stations 0 and 2 get the new status and station 1 keeps its own.
            for (int i = 0; i < GetResource().Stations.Count; i++)
            {
                var station = GetResource().Stations[i];
                Logger.LogDebug("ステータス設定中... station.Number = " + station.Number);

                if (!station.IsSelected)
                {
                    Logger.LogDebug("選択がない機器の為、スルーします。");
                    continue;
                }

                station.ApplyStationStatus(type);
            }

            return;
        }
        catch (Exception ex)
        {
            Logger.LogException(ex);
            throw ex;
        }
        finally
        {
            Logger.LogDebug("終了");
        }
    }

    // <param>からステータスに条件を反映させる処理
    public virtual void ApplyStatus(StationViewModel.StatusType type, int index, string version, bool isNewVersion)
    {
        Logger.LogDebug("開始");

        try
        {
            // An index outside 0..Count-1 is ignored instead of thrown: with 5 stations, an index
            // of 5 or -1 returns without any change.
            if (index < 0 || GetResource().Stations.Count <= index)
            {
                Logger.LogDebug("受け取ったindex: " + index + "は範囲外の為、処理を終了します。");
                return;
            }

            GetResource().Stations[index].ApplyStationStatus(type);

            // The status is applied first in every case. The firmware version is assigned only for
            // a non-blank string, so a null, empty or whitespace version leaves the version
            // untouched here.
            if (!string.IsNullOrWhiteSpace(version))
            {
                Logger.LogDebug("受けったメッセージ: " + version);
                GetResource().Stations[index].AssignFirmwareVersion(isNewVersion, version);
            }

            return;
        }
        catch (Exception ex)
        {
            Logger.LogException(ex);
            throw ex;
        }
        finally
        {
            Logger.LogDebug("終了");
        }
    }

    // IPv4、IPv6の順に機器検索を行う処理
    protected void StartScan()
    {
        // StartScan blocks its caller until both phases end, while the search threads deliver
        // results through Dispatcher.Invoke. It must therefore run off the UI thread, or those
        // calls would wait forever.
        Logger.LogDebug("開始");

        // 検索スレッド
        Thread ipv4SearchThread = null;
        Thread ipv6SearchThread = null;
        // 検索処理を未終了の状態にする
        IsScanFinished = false;

        try
        {
            Logger.LogInfo("選択した端末の取得情報: " + GetResource().SelectedNetworkAdapter.Name);
            var interfaceIpV4 = GetResource().SelectedNetworkAdapter.Ipv4Address();
            var interfaceIpV6 = GetResource().SelectedNetworkAdapter.Ipv6Address();
            // Resetting the phase flag and clearing StationsByIndex makes each scan start with no
            // stations kept from the previous one.
            IsSecondPhase = false;
            StationsByIndex.Clear();

            // IPv4で検索する
            if (!string.IsNullOrEmpty(interfaceIpV4) && IsFirstPhaseEnabled)
            {
                // Reached only when the adapter has an IPv4 address and IsFirstPhaseEnabled is
                // set; otherwise the scan goes straight on to the IPv6 check.
                Logger.LogInfo("機器検索の同期処理を開始");
                _searchCompleted = false;

                // すべてを検索処理の開始。
                ipv4SearchThread = new Thread(() => SearchEquipment(interfaceIpV4, interfaceIpV6, GetResource().SelectedNetworkAdapter.MacAddress));
                // Both addresses are captured before the thread starts, while the MAC is read on
                // the new thread itself.
                ipv4SearchThread.Start();
                WaitForIpv4Search();
            }

            // IPv6で検索する
            if (!string.IsNullOrEmpty(interfaceIpV6) && !ProgressDialog.GetOperationState().IsCancelClicked && !IsAborted)
            {
                // This phase runs only when the adapter has an IPv6 address and neither the
                // dialog's cancel flag nor IsAborted is set after phase one.
                Logger.LogInfo("機器検索の同期処理を開始");
                _searchCompleted = false;
                // Apart from this flag, the thread is started with the same call and arguments as
                // in phase one.
                IsSecondPhase = true;

                // すべてを検索処理の開始。
                ipv6SearchThread = new Thread(() => SearchEquipment(interfaceIpV4, interfaceIpV6, GetResource().SelectedNetworkAdapter.MacAddress));
                ipv6SearchThread.Start();
                WaitForIpv6Search();
            }

            Thread.Sleep(100);
            return;
        }
        catch (ThreadAbortException tex)
        {
            Logger.LogException(tex);

            this.Dispatcher.Invoke(new Action(() =>
            {
                if (ProgressDialog != null)
                {
                    Logger.LogInfo("ファームウェア更新処理が完了しました。");
                    ProgressDialog.GetOperationState().CanCloseDialog = true;
                }
            }));
            return;
        }
        catch (Exception ex)
        {
            Logger.LogException(ex);

            // Any other failure marks the whole process as cancelled, shows the fallback text
            // modally and then lets the progress dialog close. Invoke returns only after the user
            // dismisses the message.
            this.Dispatcher.Invoke(new Action(() =>
            {
                SSCommon.IsProcessCancel = true;

                new MessageDialog(MessageDialog.MessageDialogKind.Information, LocalizationResources.GetFallbackText(), true)
                { Owner = Window.GetWindow(this) }.ShowDialog();

                if (ProgressDialog != null)
                {
                    Logger.LogInfo("ファームウェア更新処理が完了しました。");
                    ProgressDialog.GetOperationState().CanCloseDialog = true;
                }
            }));
            return;
        }
        finally
        {

            // Search threads that are still alive are aborted. IsScanFinished and OnScanFinished
            // are reached on every exit path, including both catch branches, on the thread that
            // ran StartScan.
            ipv4SearchThread?.Abort();
            ipv4SearchThread = null;
            ipv6SearchThread?.Abort();
            ipv6SearchThread = null;

            IsScanFinished = true;

            Logger.LogDebug("終了");

            OnScanFinished();
        }
    }

    // IPv4の機器検索が完了するまで待つ
    private void WaitForIpv4Search()
    {
        Logger.LogInfo("IPv4の機器検索の完了を待ちます。");
        // Busy-waits in 1 ms steps with no timeout; it only ends once ReceiveSearchResponses or
        // SearchEquipment sets the flag in its finally block.
        while (!_searchCompleted)
        {
            Logger.LogDebug("IPv4の機器検索が完了するまで待ちます。");
            Thread.Sleep(1);
        }
        Logger.LogInfo("機器検索の同期処理が完了しました。");
    }

    // IPv6の機器検索が完了するまで待つ
    private void WaitForIpv6Search()
    {
        Logger.LogInfo("IPv6の機器検索の完了を待ちます。");
        // The flag was cleared just before the IPv6 thread started, so only that thread's finally
        // block, or its receive thread's, can end this loop.
        while (!_searchCompleted)
        {
            Logger.LogDebug("IPv6の機器検索が完了するまで待ちます。");
            Thread.Sleep(1);
        }
        Logger.LogInfo("機器検索の同期処理が完了しました。");
    }

    // 機器検索のブロードキャストを送信し、応答を待つ処理
    private void SearchEquipment(string interfaceIpV4, string interfaceIpV6, string mac)
    {
        Logger.LogDebug("開始");

        Thread receiveThread = null;
        NetworkCommon networkCommon = null;

        try
        {
            // クライアントを閉じる
            NetworkCommon.m_UDPClient?.Close();
            //ネットワーク上の機器数
            SSCommon.TerminalCount = 0;
            // The counter, cancel flag, stored replies and timeout flag are reset before sending,
            // so ReceiveSearchResponses starts at index 0 against an empty TerminalSearchRecieve.
            SSCommon.IsProcessCancel = false;
            // 機器情報データのクリア
            MainDataList.TerminalSearchRecieve.Clear();

            NetworkCommon.TimeOut = false;
            // The send and the receive calls both take their port and receive timeout from the
            // same configuration values.
            networkCommon = new NetworkCommon();
            // SendUdpBroadcast
            NetworkCommon.SendUdpBroadcast(networkCommon.CreateTermSearchMsg(), interfaceIpV4, interfaceIpV6, NetworkAdapterContext.GetConfig().UdpPortNumber, NetworkAdapterContext.GetConfig().BroadcastReceiveTimeout, mac);
            // ReceiveUDPBroadcastSearch
            networkCommon.ReceiveUDPBroadcastSearch(NetworkAdapterContext.GetConfig().UdpPortNumber, NetworkAdapterContext.GetConfig().BroadcastReceiveTimeout);

            // 応答受信スレッドスタート
            receiveThread = new Thread(ReceiveSearchResponses) { IsBackground = true };
            // A background thread does not keep the process alive. This thread then polls until
            // the receive thread's finally block sets _searchCompleted.
            receiveThread.Start();

            // 応答受信スレッドが完了するまで待ち
            while (!_searchCompleted)
            {
                Logger.LogDebug("ダイアログ同期処理が完了するまで待ちます。");
                System.Threading.Thread.Sleep(1);
            }
            Logger.LogDebug("ダイアログ同期処理が完了しました。");
        }
        catch (SocketException socketException)
        {
            Logger.LogException(socketException);
            // A socket failure cancels the whole process and shows the user a message; it is not
            // rethrown. The finally block sets the completion flag, in case the receive thread
            // was not started.
            this.Dispatcher.Invoke(new Action(() =>
            {
                SSCommon.IsProcessCancel = true;

                new MessageDialog(MessageDialog.MessageDialogKind.Information, LocalizationResources.GetMessage("UdpBroadCastCloseInformation"), true)
                { Owner = Window.GetWindow(this) }.ShowDialog();

                if (ProgressDialog != null)
                {
                    Logger.LogInfo("ファームウェア更新処理が完了しました。");
                    ProgressDialog.GetOperationState().CanCloseDialog = true;
                }
            }));
        }
        catch (Exception ex)
        {
            // Not rethrown: this runs on its own thread, where nothing above would catch it.
            Logger.LogException(ex);
        }
        finally
        {
            networkCommon?.CloseUDPBroadcastSearch();
            networkCommon = null;
            receiveThread?.Abort();
            receiveThread = null;
            // Lets the waiting loop in StartScan end on every exit.
            _searchCompleted = true;

            Logger.LogDebug("終了");
        }

    }

    // 機器検索の応答を受信するスレッド
    public void ReceiveSearchResponses()
    {
        Logger.LogDebug("開始");

        try
        {
            // Indices are walked in order, one reply each. The loop stops early only when the
            // count limit or timeout is reached and intIndex has passed the number of stored
            // replies. For example, with the timeout set and replies under 0, 1 and 2, those three
            // are processed; at index 3 the wait returns and 3 >= 3 ends the loop.
            for (int intIndex = 0; intIndex < 9999; intIndex++)
            {
                Logger.LogDebug("SearchTimerThread intIndex = " + intIndex);

                WaitForTerminalResponse(intIndex);

                if (SSCommon.TerminalCount >= 9999
                    || NetworkCommon.TimeOut)
                {
                    if (intIndex >= MainDataList.TerminalSearchRecieve.Count)
                    {
                        Logger.LogInfo(string.Format("機器検索が終了しました。型番が登録されていない機器が存在する、または、見つからない機器が存在します。" +
                            "intIndex: {0}, MainDataList.TerminalSearchRecieve.Count: {1}", intIndex, MainDataList.TerminalSearchRecieve.Count));
                        break;
                    }
                }
            }
            return;
        }
        catch (Exception ex)
        {
            // Not rethrown: this thread has no handler above it.
            Logger.LogException(ex);
        }
        finally
        {
            // Setting the flag here releases SearchEquipment's wait however this loop ends.
            _searchCompleted = true;
            Logger.LogDebug("終了");
        }
    }

    #region 仮想関数
    // 機器検索終了時の処理
    protected virtual void OnScanFinished() { }

    // 機器が見つかった時の処理
    protected virtual void OnStationFound(StationViewModel _) { }

    // 機器検索を行えるか確認する
    protected virtual bool IsScanAllowed() { return false; }
    #endregion

    // 指定インデックスの機器の応答を待つ
    public void WaitForTerminalResponse(int index)
    {
        Logger.LogDebug("開始");

        do
        {
            // Each pass sleeps 1 ms and checks for the key. The continue jumps to the while test,
            // so polling goes on until the reply appears, the terminal count reaches 9999 or the
            // timeout flag is set.
            Logger.LogDebug("Search index = ");

            Thread.Sleep(1);

            if (!MainDataList.TerminalSearchRecieve.ContainsKey(index))
            {
                Logger.LogDebug("index: " + index + "はキーがTerminalSearchRecieveにありません。");
                continue;
            }

            Logger.LogDebug("応答を受信しました index: " + index);
            // The stored reply is split at commas and its fields go to StationViewModel as they
            // stand. A found key is handled once and the loop breaks, so each call yields at most
            // one station.
            StationViewModel station = new StationViewModel(MainDataList.TerminalSearchRecieve[index].Split(','));
            // A station of a known type is kept under its index and handed on on the UI thread. A
            // reply from an unknown model shows a dialog instead, which blocks this receive
            // thread until the user closes it.
            if (station.SelectedStationType != null)
            {
                StationsByIndex[index] = station;
                this.Dispatcher.Invoke(new Action(() => OnStationFound(station)));
            }
            else
            {
                this.Dispatcher.Invoke(new Action(() =>
                {
                    new MessageDialog(MessageDialog.MessageDialogKind.Information, SupportTool.Properties.Resources.NotSupportModelInformation)
                    { Owner = Window.GetWindow(this) }.ShowDialog();
                }));
            }

            break;

        }
        while (SSCommon.TerminalCount < 9999 && !NetworkCommon.TimeOut);

        Logger.LogDebug("終了");
    }
}
