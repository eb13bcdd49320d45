/*
 * Pushes a firmware image to every station in the list in parallel and shows each station's
 * outcome in a hosted station grid. On Loaded, LoadProcess opens a modal progress dialog and
 * starts StartProcess on a background thread. StartProcess queues one DoFirmUpdate per station on
 * the thread pool, and countSend caps how many run at once. Each worker uploads a file
 * (DoFtpDownload, UpdateFirmwareFile), then drives the unpack and update steps on the station
 * (FirmwareUnzip), with CertificateUnlockAndFirstLogin as a second attempt. Every station must add
 * exactly one entry to parallelStatusList, which StartProcess waits on before letting the dialog
 * close; LoadProcess then reports success or failure from isFailed.
 */
using FirmwareUpgradeTool.Model;
using SS = SupportTool.Commons.SSCommon;
using SupportTool.Transmissions;
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Windows;
using static SupportTool.Transmissions.TransConst;

namespace Converters
{
    /// <summary>
    /// FirmwareUpdateWindow.xaml の相互作用ロジック
    /// </summary>
    public sealed partial class FirmwareUpdateWindow : ModeView
    {
        #region Field

        /// <summary>
        /// Station grid hosted in contentHost. Workers write each station's status to it through
        /// ApplyStatus, using the station's index in the resource's Stations list.
        /// </summary>
        private StationSearchWindow control;
        /// <summary>
        /// Created by LoadProcess before the worker thread starts. Workers read its cancel flag and
        /// add to its processed count; LoadProcess closes it and sets it to null when done.
        /// </summary>
        private ProgressDialog processingDialog;
        /// <summary>
        /// Firmware loaders keyed by station type key. Each worker looks up its station's loader
        /// for the new image and its version. LoadProcess clears and drops the dictionary when the
        /// run ends.
        /// </summary>
        private Dictionary<string, FirmwareLoader> firmwareLoaders;
        /// <summary>
        /// One entry per finished station, keyed by IP address: true for an updated or already
        /// current station, false for a failed or canceled one. StartProcess waits on its count.
        /// </summary>
        private Dictionary<string, bool> parallelStatusList;
        /// <summary>
        /// Held while a pool thread records a station's result and counts it as processed.
        /// </summary>
        private readonly object lockObjStatus = new object();
        /// <summary>
        /// Only ever set to true, by worker threads on a failure or cancel and by StartProcess on
        /// an exception, and read after the progress dialog closes.
        /// </summary>
        private bool isFailed;

        #endregion

        #region Construct

        /// <summary>
        /// Hands the hosted grid the same resource this window uses, and shows the status, current
        /// version and new version columns. Work starts on Loaded rather than here, once the view
        /// is attached to a window that Window.GetWindow can return as dialog owner.
        /// </summary>
        public FirmwareUpdateWindow(StationListViewModel resource, Dictionary<string, FirmwareLoader> firmwareLoaders)
        {
            Logger.LogDebug(StringDecoder.GetString(1701355623));

            InitializeComponent();

            this.firmwareLoaders = firmwareLoaders;
            SetResource(resource);

            this.control = new StationSearchWindow(GetResource());
            this.control.statusColumn.Visibility = Visibility.Visible;
            this.control.firmwareVersionColumn.Visibility = Visibility.Collapsed;
            this.control.currentFirmwareVersionColumn.Visibility = Visibility.Visible;
            this.control.newFirmwareVersionColumn.Visibility = Visibility.Visible;
            this.contentHost.Content = this.control;
            this.Loaded += (s, e) =>
            {
                LoadProcess();
            };

            Logger.LogDebug(StringDecoder.GetString(1701356213));
        }

        #endregion

        #region Event
        /// <summary>
        /// Work items queued but not finished. Increments and decrements take lockObjSend for the
        /// whole read and write.
        /// </summary>
        static int countSend = 0;
        /// <summary>
        /// Static like countSend, so both are shared by every instance of this window.
        /// </summary>
        static object lockObjSend = new object();
        /// <summary>
        /// Overwrites the counter; its only caller resets it to zero when a run starts.
        /// </summary>
        private static void CountSend(int value)
        {
            lock (lockObjSend)
            {
                countSend = value;
            }
        }
        /// <summary>
        /// Read by the throttle loop in StartProcess while workers decrement the counter on other
        /// threads.
        /// </summary>
        private static int CountSend()
        {
            lock (lockObjSend)
            {
                return countSend;
            }
        }

        /// <summary>
        /// Runs on the UI thread. ShowDialog blocks here while the background thread and pool
        /// workers run, and returns once the progress dialog closes; only then is isFailed read to
        /// pick the closing message. The finally block tears down the dialog, the thread and both
        /// dictionaries whether the run ended normally or not.
        /// </summary>
        private void LoadProcess()
        {
            Logger.LogDebug(StringDecoder.GetString(1701355623));

            // Reset before any worker starts, since workers only ever set it to true.
            isFailed = false;
            Thread processThread = null;

            try
            {
                LocalizationResources.LocalizeVisualTree(this);
                // TotalCount is the station count, and each station adds one to ProcessedCount
                // when its result is recorded, so the bar fills when all stations are done.
                ProgressDialogModel progressModel = new ProgressDialogModel
                {
                    IsShowProgressBar = true,
                    IsShowCanceling = true,
                    TotalCount = GetResource().Stations.Count,
                    ProcessedCount = 0,
                    ProgressBarValue = 0,
                    ProcessingMessage = LocalizationResources.GetMessage(StringDecoder.GetString(1701351137)),
                    CancelingMessage = LocalizationResources.GetMessage(StringDecoder.GetString(1701351111))
                };
                this.processingDialog = new ProgressDialog(progressModel)
                {
                    Owner = Window.GetWindow(this) //msg先
                };
                // A background thread, so it does not keep the process alive on exit.
                processThread = new Thread(StartProcess)
                {
                    IsBackground = true
                };
                processThread.Start();

                this.processingDialog.ShowDialog();

                // True if any station failed or was canceled, or if StartProcess threw. Stations
                // recorded as not needing an update leave it false.
                if (isFailed)
                {
                    Logger.LogWarning(StringDecoder.GetString(1701349661));
                    var dialog = new MessageDialog(
                        MessageDialog.MessageDialogKind.Error,
                        LocalizationResources.GetMessage(StringDecoder.GetString(1701349635)),
                        true)
                    {
                        Owner = Window.GetWindow(this)
                    };
                    dialog.ShowDialog();
                }
                else
                {
                    Logger.LogInfo(StringDecoder.GetString(1701349725));
                    var dialog = new MessageDialog(
                        MessageDialog.MessageDialogKind.Information,
                        LocalizationResources.GetMessage(StringDecoder.GetString(1701349817)),
                        true)
                    {
                        Owner = Window.GetWindow(this)
                    };
                    dialog.ShowDialog();
                }
            }
            catch (ThreadAbortException e)
            {
                Logger.LogException(e);
            }
            catch (Exception e)
            {
                // Any other exception while setting up or showing the dialogs ends with a generic
                // error message built from the fallback text.
                Logger.LogException(e);

                var dialog = new MessageDialog(
                    MessageDialog.MessageDialogKind.Error,
                    LocalizationResources.GetFallbackText(),
                    true)
                {
                    Owner = Window.GetWindow(this)
                };
                dialog.ShowDialog();
            }
            finally
            {
                //終了時にダイアログを閉じる
                if (this.processingDialog != null)
                {
                    this.processingDialog.Close();
                    this.processingDialog = null;
                }

                //指定したスレッドを強制終了
                if (processThread != null)
                {
                    processThread.Abort();
                    processThread = null;
                }

                //変数のクリア
                this.firmwareLoaders?.Clear();
                this.firmwareLoaders = null;
                this.parallelStatusList?.Clear();
                this.parallelStatusList = null;
                Logger.LogDebug(StringDecoder.GetString(1701356213));
            }
        }

        /// <summary>
        /// Runs on the background thread started by LoadProcess. It adjusts the thread pool limits
        /// and feeds stations to the pool no faster than the limit allows. It then waits until
        /// every station has a result and lets the progress dialog be closed.
        /// </summary>
        private void StartProcess()
        {
            Logger.LogDebug(StringDecoder.GetString(1701355623));

            int i;
            int procCount;
            StationViewModel station;
            int maxWorkerThreads;
            int maxWorkerCompletionPortThreads;
            // The pool's current limits are saved so the finally block can restore them.
            ThreadPool.GetMaxThreads(out maxWorkerThreads, out maxWorkerCompletionPortThreads);
            int minWorkerThreads;
            int minWorkerCompletionPortThreads;
            ThreadPool.GetMinThreads(out minWorkerThreads, out minWorkerCompletionPortThreads);
            procCount = 0;

            try
            {
                // A new dictionary for each run; workers add to it under lockObjStatus.
                this.parallelStatusList = new Dictionary<string, bool>();
                // Starts the in-flight counter at zero for this run.
                CountSend(0);

                // Floor of 2. The loop below waits while more than procCount - 2 items are in
                // flight, so at most procCount - 1 run at once. Example: FirmwareUpgradeMaxThreads 4 allows 3;
                // the floor of 2 allows 1.
                procCount = NetworkAdapterContext.GetConfig().FirmwareUpgradeMaxThreads;
                if (procCount < 2)
                {
                    procCount = 2;
                }

                // These use the raw FirmwareUpgradeMaxThreads, not the clamped procCount. Example:
                // FirmwareUpgradeMaxThreads 4 sets the worker maximum to 8.
                if (minWorkerThreads > NetworkAdapterContext.GetConfig().FirmwareUpgradeMaxThreads)
                {
                    // Lowers the pool's minimum to the configured value only when the current
                    // minimum is higher. Example: a minimum of 8 with FirmwareUpgradeMaxThreads 4
                    // becomes 4, and a minimum of 2 is left as is.
                    ThreadPool.SetMinThreads(NetworkAdapterContext.GetConfig().FirmwareUpgradeMaxThreads, minWorkerCompletionPortThreads);
                }
                ThreadPool.SetMaxThreads(NetworkAdapterContext.GetConfig().FirmwareUpgradeMaxThreads * 2, maxWorkerCompletionPortThreads);

                for (i = 0; i < GetResource().Stations.Count; i++)
                {
                    station = GetResource().Stations[i];
                    Logger.LogDebug(StringDecoder.GetString(1701356207) + station.Number + StringDecoder.GetString(1701356287) + i);
                    var entry = new AdapterItem();
                    entry.SetInfo(station);
                    // The index is the station's position in Stations, and ApplyStatus receives it
                    // for this entry's status.
                    entry.Index = i;
                    while (CountSend() > procCount - 2)
                    {
                        Thread.Sleep(10);
                    }
                    // Only this thread increments and workers only decrement, so the count seen by
                    // the wait loop can only drop before this increment, and the limit holds.
                    lock (lockObjSend)
                    {
                        countSend++;
                    }
                    // Each queued entry runs DoFirmUpdate on a pool thread, which frees its slot
                    // in countSend when it finishes.
                    ThreadPool.QueueUserWorkItem(this.DoFirmUpdate, entry);
                }

                // Ends only when the dictionary holds as many entries as there are stations, so
                // every worker path must add one entry for its station. The check polls every
                // millisecond.
                while (this.parallelStatusList.Count < GetResource().Stations.Count)
                {
                    Logger.LogDebug(StringDecoder.GetString(1701363189));
                    Thread.Sleep(1);
                }

                //ステータス更新完了のため、更新完了したのちにスリープする。
                Thread.Sleep(500);
            }
            catch (ThreadAbortException e)
            {
                Logger.LogException(e);
            }
            catch (Exception e)
            {
                Logger.LogException(e);
                // Reported by LoadProcess once the finally block below lets the dialog close.
                isFailed = true;
            }
            finally
            {
                // Restores the maximum before the minimum, because the pool rejects a minimum that
                // is above its current maximum.
                ThreadPool.SetMaxThreads(maxWorkerThreads, maxWorkerCompletionPortThreads);
                ThreadPool.SetMinThreads(minWorkerThreads, minWorkerCompletionPortThreads);

                Logger.LogDebug(StringDecoder.GetString(1701356213));
                // Reached on success, failure or abort, so the dialog can be closed in every case.
                // It is skipped only when LoadProcess has already cleared processingDialog.
                if (this.processingDialog != null)
                {
                    Logger.LogInfo("Forced termination flag ON.");
                    //ダイアログを操作できる状態にする
                    this.processingDialog.GetOperationState().CanCloseDialog = true;
                }
            }
        }

        /// <summary>
        /// 更新時の強制終了処理
        /// 一定間隔で強制終了チェックを行う事で
        /// 強制終了後でも不要な通信が走らないようにしています。
        /// </summary>
        /// <param name="ipAddress">IPアドレス</param>
        /// <param name="dispIndex">表示No</param>
        /// <returns></returns>
        private Boolean CheckProcessCanceled(string ipAddress, int dispIndex)
        {
            Logger.LogDebug(StringDecoder.GetString(1701355623));

            Boolean isCancel = false;

            // The cancel flag is read from the dialog's operation state. On cancel, the station is
            // recorded as aborted with a result of false and isFailed is set, so the caller must
            // return without recording it again.
            if (this.processingDialog.GetOperationState().IsCancelClicked)
            {
                Logger.LogDebug(StringDecoder.GetString(1701349783));
                isFailed = true;
                RecordResult(ipAddress, false, StationViewModel.StatusType.Abort, dispIndex, StringDecoder.GetString(1701361273));
                Thread.Sleep(1);

                isCancel = true;
            }

            Logger.LogDebug(StringDecoder.GetString(1701356213));
            return isCancel;
        }

        /// <summary>
        /// 並列処理する処理
        /// </summary>
        /// <param name="obj"></param>
        private void DoFirmUpdate(Object obj)
        {
            Logger.LogDebug(StringDecoder.GetString(1701355623));

            AdapterItem entry = null;
            FTPCommon ftp = null;
            Boolean result;
            NetworkCommon networkCommon = null;

            try
            {
                // The state object queued by StartProcess is always an AdapterItem.
                entry = (AdapterItem)obj;

                // Checked before any network work, so stations still waiting in the queue when
                // cancel is clicked are recorded as aborted without being contacted.
                if (CheckProcessCanceled(entry.GetInfo().IpAddress, entry.Index))
                {
                    Logger.LogInfo(StringDecoder.GetString(1701350266) + entry.Index);
                    return;
                }

                // A NetworkCommon and an FTPCommon for each work item, stored on the entry so
                // UpdateFirmwareFile uses this item's own instances. The FTPCommon is closed in
                // the finally block.
                networkCommon = new NetworkCommon();
                entry.SetNetworkCommon(networkCommon);
                ftp = new FTPCommon();
                entry.SetFtpCommon(ftp);

                FirmwareLoader loader;

                // When this returns false, DoFtpDownload has already recorded the result (skipped
                // or failed), so only an uploaded station is checked for cancel here.
                result = DoFtpDownload(entry);
                if (result && CheckProcessCanceled(entry.GetInfo().IpAddress, entry.Index))
                {
                    Logger.LogInfo(StringDecoder.GetString(1701350213) + entry.Index);
                    return;
                }
                if (!result)
                {
                    Logger.LogInfo(StringDecoder.GetString(1701350295) + entry.Index);
                    return;
                }

                // A missing type key throws here and lands in the general catch, which records the
                // station as failed.
                loader = firmwareLoaders[entry.GetInfo().SelectedStationType.TypeKey];

                // First attempt at the unpack and update steps on the file just uploaded.
                result = FirmwareUnzip(entry.GetInfo());

                if (result)
                {
                    Logger.LogInfo(StringDecoder.GetString(1701350385) + entry.GetInfo().Number + StringDecoder.GetString(1701356287) + entry.Index);
                    // On success, the grid shows the loader's firmware version as the station's
                    // new version.
                    this.control.ApplyStatus(StationViewModel.StatusType.Success, entry.Index, loader.GetImage().FirmwareVersion, true);
                }
                else
                {
                    Logger.LogWarning(StringDecoder.GetString(1701350350) + entry.GetInfo().Number + StringDecoder.GetString(1701356287) + entry.Index);

                    // Second attempt after the first run of the station steps fails;
                    // CertificateUnlockAndFirstLogin decides when it is refused.
                    result = CertificateUnlockAndFirstLogin(entry);

                    if (result)
                    {
                        Logger.LogInfo(StringDecoder.GetString(1701349931) + entry.GetInfo().Number + StringDecoder.GetString(1701356287) + entry.Index);
                        this.control.ApplyStatus(StationViewModel.StatusType.Success, entry.Index, loader.GetImage().FirmwareVersion, true);
                    }
                    else
                    {
                        Logger.LogWarning(StringDecoder.GetString(1701350014) + entry.GetInfo().Number + StringDecoder.GetString(1701356287) + entry.Index);
                        isFailed = true;
                        // Shows the station as failed, with a string from StringDecoder in place
                        // of a version.
                        this.control.ApplyStatus(StationViewModel.StatusType.Failed, entry.Index, StringDecoder.GetString(1701361273), true);
                    }
                }

                // The result is added and counted under the same lock that RecordResult uses, so
                // the exception path below can check for an existing entry without racing this
                // add.
                lock (lockObjStatus)
                {
                    this.parallelStatusList.Add(entry.GetInfo().IpAddress, result);
                    this.processingDialog.GetOperationState().ProcessedCount += 1;
                }

                Thread.Sleep(1);
            }
            catch (ThreadAbortException e)
            {
                Logger.LogException(e);
            }
            catch (OutOfMemoryException e)
            {
                Logger.LogException(e);

                //メモリエラー時にメッセージを表示させる。
                this.Dispatcher.Invoke(
                    ShowOutOfMemoryMessage
                );
                Logger.LogWarning("An OutOfMemoryException has occurred :( ");
                System.Diagnostics.Process.GetCurrentProcess().Kill();
            }
            catch (Exception e)
            {
                Logger.LogException(e);
                // Recorded as failed unless the station's result was recorded before the exception.
                isFailed = true;
                lock (lockObjStatus)
                {
                    // Guards against a second Add for the same address. RecordResult takes
                    // lockObjStatus again, which the same thread may do, so the check and the add
                    // happen as one step. For example, an exception from ApplyStatus after a
                    // successful update arrives here before any entry was added, and the station
                    // is recorded as failed.
                    if (!this.parallelStatusList.ContainsKey(entry.GetInfo().IpAddress))
                    {
                        RecordResult(entry.GetInfo().IpAddress, false, StationViewModel.StatusType.Failed, entry.Index, StringDecoder.GetString(1701361273));
                    }
                }
            }
            finally
            {
                lock (lockObjSend)
                {
                    // The guard keeps the counter from going below zero.
                    if (countSend > 0)
                    {
                        countSend--;
                    }
                }
                if (ftp != null)
                {
                    // Null when the item returned at the first cancel check, before the FTPCommon
                    // was created.
                    ftp.Close();
                    ftp = null;
                }
                Logger.LogDebug(StringDecoder.GetString(1701356213));
            }
        }

        /// <summary>
        /// Second attempt for a station whose first pass through FirmwareUnzip failed. It
        /// re-uploads the station type's firmware file as read from disk, then runs FirmwareUnzip
        /// again. It returns true only if all three stages pass. File read errors are not caught
        /// here and reach the general catch in DoFirmUpdate.
        /// </summary>
        private Boolean CertificateUnlockAndFirstLogin(AdapterItem entry)
        {
            Logger.LogDebug(StringDecoder.GetString(1701355623));

            var station = entry.GetInfo();
            FirmwareLoader loader = firmwareLoaders[station.SelectedStationType.TypeKey];

            // Refused when the entry is not compatible with the new version or is marked;
            // DoFirmUpdate then records the station as failed.
            if (!entry.IsCompatible(loader.GetImage().FirmwareVersion) || entry.IsMarked())
            {
                Logger.LogDebug(StringDecoder.GetString(1701350077) + station.Number + StringDecoder.GetString(1701349401) + station.FirmwareVersion + StringDecoder.GetString(1701356287) + entry.Index);
                return false;
            }

            // The station type is looked up by name here, while the loader above is chosen by the
            // selected type's key.
            StationType stationType = GetResource().FindStationType(station.StationTypeName);
            if (!UpdateFirmwareFile(entry, File.ReadAllBytes(stationType.FirmwareFileName)))
            {
                Logger.LogDebug(StringDecoder.GetString(1701349475) + station.Number + StringDecoder.GetString(1701349401) + station.FirmwareVersion + StringDecoder.GetString(1701356287) + entry.Index);
                return false;
            }

            if (!FirmwareUnzip(station))
            {
                Logger.LogWarning(StringDecoder.GetString(1701350350) + station.Number + StringDecoder.GetString(1701356287) + entry.Index);
                return false;
            }

            Logger.LogDebug(StringDecoder.GetString(1701356213));
            return true;
        }

        /// <summary>
        /// ファームウェアファイル転送処理
        /// </summary>
        /// <param name="entry">局情報</param>
        /// <returns>OK or NG</returns>
        private Boolean DoFtpDownload(AdapterItem entry)
        {
            Logger.LogDebug(StringDecoder.GetString(1701355623));

            var station = entry.GetInfo();
            FirmwareLoader loader = firmwareLoaders[station.SelectedStationType.TypeKey];

            // A station that cannot take this image counts as done and successful. Its current
            // version stays shown and isFailed is left alone.
            if (!station.CanUpgradeTo(loader.GetImage().FirmwareVersion, loader.GetImage().IsPackaged()))
            {
                Logger.LogDebug(StringDecoder.GetString(1701349887) + station.Number + StringDecoder.GetString(1701356287) + entry.Index);
                RecordResult(station.IpAddress, true, StationViewModel.StatusType.NoNeedToUpdate, entry.Index, station.FirmwareVersion);
                return false;
            }

            byte[] fileData = null;
            // IsActive picks what to upload: the package built by the loader when an upgrade is
            // needed, otherwise the station type's firmware file as read from disk.
            entry.SetIsActive(station.IsUpgradeNeeded(loader.GetImage().FirmwareVersion, loader.GetImage().IsPackaged()));
            if (entry.IsActive())
            {
                Logger.LogDebug(StringDecoder.GetString(1701349839) + station.Number + StringDecoder.GetString(1701349401) + station.FirmwareVersion + StringDecoder.GetString(1701356287) + entry.Index);
                fileData = loader.BuildPackage();
            }
            else
            {
                Logger.LogDebug(StringDecoder.GetString(1701349386) + station.Number + StringDecoder.GetString(1701349401) + station.FirmwareVersion + StringDecoder.GetString(1701356287) + entry.Index);
                fileData = File.ReadAllBytes(GetResource().FindStationType(station.StationTypeName).FirmwareFileName);
            }

            if (!UpdateFirmwareFile(entry, fileData))
            {
                Logger.LogDebug(StringDecoder.GetString(1701349475) + station.Number + StringDecoder.GetString(1701349401) + station.FirmwareVersion + StringDecoder.GetString(1701356287) + entry.Index);
                isFailed = true;
                RecordResult(station.IpAddress, false, StationViewModel.StatusType.Failed, entry.Index, StringDecoder.GetString(1701361273));
                return false;
            }

            return true;
        }

        /// <summary>
        /// ファームウェア解凍～更新処理
        /// </summary>
        /// <param name="station">局情報</param>
        /// <returns>解凍 or NG</returns>
        private Boolean FirmwareUnzip(StationViewModel station)
        {
            Logger.LogDebug(StringDecoder.GetString(1701355623));

            try
            {
                StationType stationType = this.GetResource().FindStationType(station.StationTypeName);

                // The station is given only the file name part of the type's firmware path, the
                // same form UpdateFirmwareFile uploads under.
                if (!SupportTool.Commons.MethodCommon.FirmwareUnzip(station.SelectedStationType.TypeKey, GetFirmwareFileName(stationType), StringDecoder.GetString(1701350858), station.IpAddress, station.UserId, station.Password, station.TransMode))
                {
                    Logger.LogWarning(StringDecoder.GetString(1701350036) + stationType.FirmwareFileName + StringDecoder.GetString(1701350123) + station.Number);

                    // Same call with a different StringDecoder string. Its result is not checked,
                    // and false is returned either way.
                    SupportTool.Commons.MethodCommon.FirmwareUnzip(station.SelectedStationType.TypeKey, GetFirmwareFileName(stationType), StringDecoder.GetString(1701350098), station.IpAddress, station.UserId, station.Password, station.TransMode);

                    return false;
                }

                if (!SupportTool.Commons.MethodCommon.FirmwareUnzipConfirm(station.SelectedStationType.TypeKey, station.IpAddress, station.UserId, station.Password, station.TransMode))
                {
                    Logger.LogWarning(StringDecoder.GetString(1701350091) + stationType.FirmwareFileName + StringDecoder.GetString(1701350123) + station.Number);

                    SupportTool.Commons.MethodCommon.FirmwareUnzipConfirmCancel(station.SelectedStationType.TypeKey, station.IpAddress, station.UserId, station.Password, station.TransMode);

                    return false;
                }

                if (!SupportTool.Commons.MethodCommon.FirmwareUpdate(station.SelectedStationType.TypeKey, station.IpAddress, station.UserId, station.Password, station.TransMode))
                {
                    Logger.LogWarning(StringDecoder.GetString(1701352719) + stationType.FirmwareFileName + StringDecoder.GetString(1701350123) + station.Number);

                    return false;
                }

                if (!SupportTool.Commons.MethodCommon.FirmwareUpdateConfirm(station.SelectedStationType.TypeKey, station.IpAddress, station.UserId, station.Password, station.TransMode))
                {
                    Logger.LogWarning(StringDecoder.GetString(1701352799) + stationType.FirmwareFileName + StringDecoder.GetString(1701350123) + station.Number);

                    SupportTool.Commons.MethodCommon.FirmwareUpdateConfirmCancel(station.SelectedStationType.TypeKey, station.IpAddress, station.UserId, station.Password, station.TransMode);

                    return false;
                }
            }
            catch (Exception e)
            {
                Logger.LogException(e);

                return false;
            }
            finally
            {
                Logger.LogDebug(StringDecoder.GetString(1701356213));
            }

            return true;
        }

        /// <summary>
        /// ファームウェアファイル反映処理
        /// </summary>
        /// <param name="entry">処理エントリー</param>
        /// <param name="fileData">ファームウェアデータ</param>
        /// <returns>成功／失敗</returns>
        private Boolean UpdateFirmwareFile(AdapterItem entry, byte[] fileData)
        {
            Logger.LogDebug(StringDecoder.GetString(1701355623));

            var station = entry.GetInfo();
            NetworkCommon.IpVersion = station.IpAddress;

            String[] reply = null;
            // The message built here is also passed to SFTPUploadFile, so it is built for every
            // type, not only for those that send it first.
            byte[] encryptmsg = entry.GetNetworkCommon().CreateFtpGetMsg(station.Number,
                                                                         station.UserId,
                                                                         station.Password);
            string userId = station.UserId;
            string password = station.Password;

            // For these three type keys, the station's reply supplies the upload credentials in
            // reply[1] and reply[2] as Base64. The reply must therefore hold at least three fields.
            if (StringDecoder.GetString(1701349550).Equals(station.SelectedStationType.TypeKey) ||
                StringDecoder.GetString(1701349538).Equals(station.SelectedStationType.TypeKey) ||
                StringDecoder.GetString(1701349526).Equals(station.SelectedStationType.TypeKey))
            {
                // Sends the message as FTP_GET_CMD with retries and fills reply. A failed exchange
                // ends the upload before any file is sent.
                if (!entry.GetNetworkCommon().IsSendRecieveTcpMsgRetry(
                                                   station.IpAddress,
                                                   encryptmsg,
                                                   MessageType.FTP_GET_CMD,
                                                   StringDecoder.GetString(1701349514),
                                                   ref reply,
                                                   station.TransMode))
                {
                    Logger.LogDebug(StringDecoder.GetString(1701349629) + station.Number + StringDecoder.GetString(1701356287) + entry.Index);
                    return false;
                }

                userId = SS.Base64Decode(reply[1]);
                password = SS.Base64Decode(reply[2]);
            }

            // The file is uploaded under the bare file name from GetFirmwareFileName, which is the
            // form FirmwareUnzip later passes to the station.
            if (!entry.GetFtpCommon().SFTPUploadFile(fileData, GetFirmwareFileName(station.SelectedStationType), StringDecoder.GetString(1701349582), userId, password, station.IpAddress, station.SelectedStationType.TypeKey, encryptmsg, station.TransMode))
            {
                Logger.LogWarning(StringDecoder.GetString(1701350176) + station.Number + StringDecoder.GetString(1701355595) + station.StationTypeName + StringDecoder.GetString(1701356287) + entry.Index);
                return false;
            }

            return true;
        }

        #endregion

        #region Private method

        /// <summary>
        /// Records a station's one result, shows its status and counts it as processed, all under
        /// lockObjStatus. Add throws if the station's address already has a result.
        /// </summary>
        private void RecordResult(string ipAddress, bool result, StationViewModel.StatusType status, int index, string version)
        {
            lock (lockObjStatus)
            {
                this.parallelStatusList.Add(ipAddress, result);
                this.control.ApplyStatus(status, index, version, true);
                this.processingDialog.GetOperationState().ProcessedCount += 1;
            }
        }

        /// <summary>
        /// Get file name during firmware update
        /// </summary>
        /// <param name="stationType"></param>
        /// <returns></returns>
        private string GetFirmwareFileName(StationType stationType)
        {
            Logger.LogDebug(StringDecoder.GetString(1701355623));
            // Strips the folder part. Example: a FirmwareFileName of C:\fw\image.bin gives
            // image.bin.
            var fileName = System.IO.Path.GetFileName(stationType.FirmwareFileName);
            Logger.LogDebug(StringDecoder.GetString(1701356213));
            return fileName;
        }

        /// <summary>
        /// メモリエラー時のメッセージ表示
        /// </summary>
        private void ShowOutOfMemoryMessage()
        {
            // Shows a modal error. It touches UI objects, so DoFirmUpdate calls it through
            // Dispatcher.Invoke rather than from the pool thread.
            var dialog = new MessageDialog(
                MessageDialog.MessageDialogKind.Error,
                LocalizationResources.GetMessage(StringDecoder.GetString(1701352911)),
                true)
            {
                Owner = Window.GetWindow(this)
            };
            dialog.ShowDialog();
        }

        #endregion
    }
}
