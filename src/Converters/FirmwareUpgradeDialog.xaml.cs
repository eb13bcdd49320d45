/*
 * Runs the firmware loading step for a list of station types and reports progress. The constructor
 * hooks each target's file-name callback to the Upgrade button check, binds the list and sizes the
 * window. On Upgrade, the UI thread first checks that every target has a type key. It then starts
 * FirmwareUpgradeProcess on a background thread and blocks in a modal ProgressDialog. The worker
 * builds one FirmwareLoader per target into the dictionary shared with the caller, writes
 * _isUpgrading, and allows the progress dialog to close. The UI thread then reads that flag.
 */
namespace Converters
{
	using System;
	using System.Collections.Generic;
	using System.Collections.ObjectModel;
	using System.Diagnostics;
	using System.Linq;
	using System.Threading;
	using System.Windows;
	using FirmwareUpgradeTool.Model;

	public sealed partial class FirmwareUpgradeDialog : DialogWindowBase
	{
		/// <summary>
		/// The upgrade result. It is true only when every target loaded, verified and matched
		/// without a cancel.
		/// </summary>
		private bool _isUpgrading;

		/// <summary>
		/// Progress dialog shared by the UI thread and the worker. It is non-null only while an
		/// Upgrade click is running. The worker reads its operation state for cancel requests and
		/// advances its progress count.
		/// </summary>
		private ProgressDialog ixDataSendMultiDialog;

		// ファームウェアアップグレード処理クラスのリスト
		private Dictionary<string, FirmwareLoader> _firmwareLoaders;

		/// <summary>
		/// ファームウェア更新対象の共有情報を受け取るフィールド
		/// </summary>
		private ObservableCollection<StationType> _FirmwareUpgradeTargetList;

		private StationListViewModel _stationList;

		/// <summary>
		/// The out dictionary is the same instance stored in _firmwareLoaders, so the caller sees
		/// the loaders added by later upgrades. Its contents are cleared at each Upgrade click.
		/// </summary>
		public FirmwareUpgradeDialog(ObservableCollection<StationType> firmwareUpgradeTargetList, StationListViewModel stationList, out Dictionary<string, FirmwareLoader> firmwareLoaders)
		{
			Logger.LogDebug(StringDecoder.GetString(1701355623));
			InitializeComponent();

			firmwareLoaders = new Dictionary<string, FirmwareLoader>();

			SetFirmwareLoaders(firmwareLoaders);

			_stationList = stationList;

			// Starts as not upgraded, so closing the window without a successful run leaves
			// GetUpgrading false.
			SetUpgrading(false);

			for (var i = 0; i < firmwareUpgradeTargetList.Count; i++)
			{
				Logger.LogDebug(StringDecoder.GetString(1701352661) + i);
				// Each target calls back when its firmware file name changes, so the Upgrade
				// button is re-evaluated on every edit.
				firmwareUpgradeTargetList[i].OnFirmwareFileNameChanged = OnFirmwareFileNameChanged;
			}

			SetFirmwareUpgradeTargetList(firmwareUpgradeTargetList);

			// アップグレード対象一覧
			StationList.ItemsSource = GetFirmwareUpgradeTargetList();

			// ボタンの可否設定
			CheckFirmwareFileNameExists();

			// 定義ファイル内の有効なタイプキー数を取得
			var validTypeKeyCount = firmwareUpgradeTargetList.Count(x => IsValidTypeKey(x));

			// Allows 235 pixels of fixed content plus 49 per target that has a type key, on top of
			// the caption height. For example, 3 keyed targets give caption height + 382. Targets
			// without a key add no row height.
			Height = SystemParameters.WindowCaptionHeight + 70d + 95d + 49 * validTypeKeyCount + 70d;
			// Relative firmware file names are read from the current folder, which the button opens.
			// It is shown once loaded, after the localization that would blank it.
			Loaded += (s, e) => FilePathText.Text = Environment.CurrentDirectory;
			// Handlers are attached here and not in XAML, because each click handler detaches and
			// reattaches itself.
			OpenFileButton.Click += OpenFileButton_Click;
			UpgradeButton.Click += UpdateFirmware_Click;
			CloseButton.Click += Cancel_Click;
			Logger.LogDebug(StringDecoder.GetString(1701356213));
		}

		public bool GetUpgrading()
		{
			return _isUpgrading;
		}

		public void SetUpgrading(bool upgrading)
		{
			_isUpgrading = upgrading;
		}

		private Dictionary<string, FirmwareLoader> GetFirmwareLoaders()
		{
			return _firmwareLoaders;
		}

		private void SetFirmwareLoaders(Dictionary<string, FirmwareLoader> value)
		{
			_firmwareLoaders = value;
		}

		private ObservableCollection<StationType> GetFirmwareUpgradeTargetList()
		{
			return _FirmwareUpgradeTargetList;
		}

		private void SetFirmwareUpgradeTargetList(ObservableCollection<StationType> value)
		{
			_FirmwareUpgradeTargetList = value;
		}

		/// <summary>
		/// ファームウェアアップグレードボタンクリック処理
		/// </summary>
		private void UpdateFirmware_Click(object sender, RoutedEventArgs e)
		{
			Logger.LogDebug(StringDecoder.GetString(1701355623));

			// Clears any result from an earlier run, so a failed or cancelled retry cannot report
			// a previous success.
			SetUpgrading(false);

			Thread monitoringThread = null;

			try
			{
				// Detached while the nested modal loops run, so a second click cannot start
				// another upgrade. The finally block reattaches it.
				UpgradeButton.Click -= UpdateFirmware_Click;

				// Runs IsValidTypeKey over every target. The progress dialog is still null here,
				// so there is no cancel check or progress count. The pass still includes the 500
				// ms pause in ExecuteWithResult. On failure the localized text is shown as an
				// error and the finally block runs.
				if (!ExecuteWithCheckAndResult(IsValidTypeKey, LocalizationResources.GetMessage(StringDecoder.GetString(1701353258))))
				{
					Logger.LogWarning(StringDecoder.GetString(1701353220));
					return;
				}

				// プログレスダイアログインスタンス生成
				var progressModel = new ProgressDialogModel
				{
					IsShowProgressBar = true,
					TotalCount = GetFirmwareUpgradeTargetList().Count,
					ProcessedCount = 0,
					ProgressBarValue = 0,
					ProcessingMessage = LocalizationResources.GetMessage(StringDecoder.GetString(1701353312))
				};

				// TotalCount is the full target count. The worker increments ProcessedCount once
				// per target it finishes.
				ixDataSendMultiDialog = new ProgressDialog(progressModel)
				{
					// 親のDialogを指定
					Owner = GetWindow(this)
				};
				// ダイアログ上でキャンセルボタンをクリックされた際にキャンセルクリック記録
				ixDataSendMultiDialog.SetCancelCallback(x => x.GetOperationState().IsCancelClicked = true);

				// Emptied before the worker starts, so the shared dictionary holds only this run's
				// loaders. Two targets with the same TypeKey make Add throw. The worker then shows
				// the generic error, and the result stays false.
				GetFirmwareLoaders().Clear();

				// アップグレード通信処理を別スレッドで実行
				monitoringThread = new Thread(FirmwareUpgradeProcess)
				{
					// バックグラウンドで実行
					IsBackground = true
				};
				// Started before ShowDialog, because ShowDialog blocks this thread. The worker
				// only permits closing through CanCloseDialog, and the progress dialog's own code
				// acts on that.
				monitoringThread.Start();

				// ダイアログ表示
				ixDataSendMultiDialog.ShowDialog();

				// Written by the worker and read after the modal progress dialog returns. True
				// closes this window so the caller can use the loaders.
				if (GetUpgrading())
				{
					Logger.LogDebug(StringDecoder.GetString(1701353283));
					Close();
				}
				else
				{
					// A failure without a cancel shows the error message. A cancel ends silently.
					if (!ixDataSendMultiDialog.GetOperationState().IsCancelClicked)
					{
						Logger.LogWarning(StringDecoder.GetString(1701353352));
						var message = LocalizationResources.GetMessage(StringDecoder.GetString(1701356407));

						var dialog = new MessageDialog(MessageDialog.MessageDialogKind.Error, message, true)
						{
							// 親のDialogを指定
							Owner = GetWindow(this)
						};
						//ダイアログを表示する
						dialog.ShowDialog();
					}
				}
			}
			catch (Exception ex)
			{
				// Handles only exceptions raised on the UI thread. Worker exceptions are handled
				// inside FirmwareUpgradeProcess.
				Logger.LogException(ex);

				var errorMessage = LocalizationResources.GetFallbackText();
				var dialog = new MessageDialog(MessageDialog.MessageDialogKind.Error, errorMessage, true)
				{
					// 親のDialogを指定
					Owner = GetWindow(this)
				};
				//ダイアログを表示する
				dialog.ShowDialog();
			}
			finally
			{
				// Runs on every path, including the early return after the key check, when the
				// dialog is still null.
				ixDataSendMultiDialog?.Close();
				ixDataSendMultiDialog = null;

				// Aborts the worker if it is still running. The resulting ThreadAbortException is
				// only logged there.
				monitoringThread?.Abort();
				monitoringThread = null;

				UpgradeButton.Click += UpdateFirmware_Click;

				Logger.LogDebug(StringDecoder.GetString(1701356213));
			}
		}

		/// <summary>
		/// キャンセルボタンクリック処理
		/// </summary>
		private void Cancel_Click(object sender, RoutedEventArgs e)
		{
			Logger.LogDebug(StringDecoder.GetString(1701355623));
			// Detached before Close, so repeated clicks during closing do not re-enter.
			CloseButton.Click -= Cancel_Click;
			Close();

			Logger.LogDebug(StringDecoder.GetString(1701356213));
		}

		/// <summary>
		/// ファイルパスを開くボタンクリック処理
		/// </summary>
		private void OpenFileButton_Click(object sender, System.Windows.RoutedEventArgs e)
		{
			Logger.LogDebug(StringDecoder.GetString(1701355623));

			try
			{
				// Detached while the shell call runs and reattached in finally, even when
				// Process.Start throws.
				OpenFileButton.Click -= OpenFileButton_Click;

				// Opens the displayed path through the shell, which is the current directory once
				// the window has loaded.
				System.Diagnostics.Process.Start(FilePathText.Text);
			}
			catch (Exception ex)
			{
				Logger.LogException(ex);

				var errorMessage = LocalizationResources.GetFallbackText();
				var dialog = new MessageDialog(MessageDialog.MessageDialogKind.Error, errorMessage, true)
				{
					// 親のDialogを指定
					Owner = GetWindow(this)
				};
				//ダイアログを表示する
				dialog.ShowDialog();
			}
			finally
			{
				OpenFileButton.Click += OpenFileButton_Click;

				Logger.LogDebug(StringDecoder.GetString(1701356213));
			}
		}

		/// <summary>
		/// ファームウェアアップグレード処理
		/// </summary>
		private void FirmwareUpgradeProcess()
		{
			Logger.LogDebug(StringDecoder.GetString(1701355623));

			try
			{
				// Processes every target with ExecuteFirmwareUpgrade. The result is false if any
				// target failed.
				var succeeded = ExecuteWithResult(ExecuteFirmwareUpgrade);

				// A cancel overrides the loop's result, so a partial run is never reported as a
				// success.
				if (ixDataSendMultiDialog.GetOperationState().IsCancelClicked)
				{
					Logger.LogInfo(StringDecoder.GetString(1701349783));
					SetUpgrading(false);
				}
				else
				{
					Logger.LogInfo(StringDecoder.GetString(1701353428));
					SetUpgrading(succeeded);
				}
			}
			catch (ThreadAbortException e)
			{
				// Raised when the UI thread aborts this thread in its finally block. It is only
				// logged.
				Logger.LogException(e);
			}
			catch (OutOfMemoryException outOfMemoryEx)
			{
				Logger.LogException(outOfMemoryEx);

				// Invoke waits until the user closes the message on the UI thread. Only then does
				// the next step end the process.
				Dispatcher.Invoke(new Action(OpenOutOfMemoryExMessageDialog));

				Logger.LogWarning(StringDecoder.GetString(1701349969));
				Process.GetCurrentProcess().Kill();
			}
			catch (Exception ex)
			{
				Logger.LogException(ex);

				// Any other failure leaves _isUpgrading false, so the UI thread also shows its
				// failure message unless a cancel was clicked.
				Dispatcher.Invoke(new Action(OpenOtherExMessageDialog));
			}
			finally
			{
				Logger.LogDebug(StringDecoder.GetString(1701356213));
				// プログレスダイアログを閉じられるようにする
				if (ixDataSendMultiDialog != null)
				{
					Logger.LogInfo(StringDecoder.GetString(1701363492));
					// Set in finally so that success, failure and exceptions all let the progress
					// dialog close, which ends ShowDialog on the UI thread.
					ixDataSendMultiDialog.GetOperationState().CanCloseDialog = true;
				}
			}
		}

		/// <summary>
		/// アップグレード処理を行うためのオブジェクトを生成する
		/// </summary>
		private bool CreateFirmwareLoader(StationType stationType)
		{
			// Returns true only when the firmware loads, its signature verifies and station
			// matching completes. Only then is the loader added under the target's TypeKey.
			Logger.LogDebug(StringDecoder.GetString(1701355623));

			try
			{
				// ファームウェアアップグレード処理クラス
				var loader = new FirmwareLoader(stationType);

				var displayMessage = string.Empty;
				// A load failure returns false before any signature check.
				if (!loader.LoadFirmware(out displayMessage))
				{
					Logger.LogWarning(StringDecoder.GetString(1701353016));
					return false;
				}

				if (!loader.VerifySignature())
				{
					Logger.LogWarning(StringDecoder.GetString(1701358791));
					return false;
				}

				// Runs only after loading and verification both succeed.
				loader.MatchStation(_stationList);

				// Added last, so the dictionary never holds a loader that failed an earlier step.
				GetFirmwareLoaders().Add(stationType.TypeKey, loader);
			}
			catch (ConfigException expectedEx)
			{
				// A configuration error counts as a failed target, and the loop moves on to the
				// next one. Other exceptions propagate and stop the whole loop.
				Logger.LogException(expectedEx);
				return false;
			}
			catch (OutOfMemoryException outOfMemoryEx)
			{
				Logger.LogException(outOfMemoryEx);
				throw outOfMemoryEx;
			}
			catch (Exception ex)
			{
				Logger.LogException(ex);
				throw ex;
			}
			finally
			{
				Logger.LogDebug(StringDecoder.GetString(1701356213));
			}

			return true;
		}

		/// <summary>
		/// アップグレード処理を実行する
		/// 第1引数はアップグレード対象の機器情報、第2引数はタイトル名
		/// </summary>
		private bool ExecuteWithCheckAndResult(Func<StationType, bool> func, string title)
		{
			// Returns false and shows the given text as an error when func fails for any target.
			Logger.LogDebug(StringDecoder.GetString(1701355623));

			try
			{
				if (!ExecuteWithResult(func))
				{
					Logger.LogWarning(StringDecoder.GetString(1701352982));

					// On the UI thread, Dispatcher.Invoke runs the action at once, so the message
					// is shown before this method returns.
					Dispatcher.Invoke(new Action(() => OpenTransferMiddleWayErrorDialog(title)));

					return false;
				}
			}
			catch (Exception ex)
			{
				Logger.LogException(ex);
				throw ex;
			}
			finally
			{
				Logger.LogDebug(StringDecoder.GetString(1701356213));
			}

			return true;
		}

		/// <summary>
		/// アップグレードを実行する
		/// 引数はアップグレード対象の機器情報
		/// </summary>
		private bool ExecuteWithResult(Func<StationType, bool> func)
		{
			// Applies func to each target in list order and keeps going after a failure. For
			// example, with 3 targets and a failing second, all 3 are processed and the result is
			// false. An empty list returns true after the final pause.
			Logger.LogDebug(StringDecoder.GetString(1701355623));

			var hasFailed = false;

			try
			{
				var i = 0;
				while (i < GetFirmwareUpgradeTargetList().Count)
				{
					Logger.LogDebug(StringDecoder.GetString(1701352661) + i);

					// キャンセルチェック
					if (ixDataSendMultiDialog != null)
					{
						// Checked before each target. A cancel stops the loop before the next
						// item, and items already done keep their results.
						if (ixDataSendMultiDialog.GetOperationState().IsCancelClicked)
						{
							Logger.LogInfo(StringDecoder.GetString(1701349783));
							break;
						}
					}

					var itemSucceeded = func(GetFirmwareUpgradeTargetList()[i]);
					if (!itemSucceeded)
					{
						Logger.LogWarning(StringDecoder.GetString(1701352982));
						hasFailed = true;
					}

					// 処理終了後に選択中の機器のステータス欄の表示を変更する
					Dispatcher.Invoke(new Action(() => UpdateViewFirmwareFileNameToTargetItems()));

					// 通信バーの処理を進める
					if (ixDataSendMultiDialog != null)
					{
						Logger.LogDebug(StringDecoder.GetString(1701353073));
						// プログレスバーの処理経過を反映させる
						ixDataSendMultiDialog.GetOperationState().ProcessedCount++;
					}

					// CPUに処理を少し譲歩する
					Thread.Sleep(1);
					i++;
				}

				// 通信完了の余韻を持たせて少し待つ
				Thread.Sleep(500);
			}
			catch (Exception ex)
			{
				Logger.LogException(ex);
				throw ex;
			}
			finally
			{
				Logger.LogDebug(StringDecoder.GetString(1701356213));
			}

			// A cancel alone does not make this false. FirmwareUpgradeProcess applies the cancel
			// result.
			return !hasFailed;
		}

		/// <summary>
		/// アップグレードボタンの有効無効化
		/// </summary>
		private void CheckFirmwareFileNameExists()
		{
			// Disables Upgrade as soon as one target has a null or empty firmware file name. An
			// empty list leaves the button enabled.
			Logger.LogDebug(StringDecoder.GetString(1701355623));
			try
			{
				var bDisable = false;
				foreach (var item in GetFirmwareUpgradeTargetList())
				{
					Logger.LogDebug(StringDecoder.GetString(1701353040) + item.TypeName);
					if (string.IsNullOrEmpty(item.FirmwareFileName))
					{
						Logger.LogWarning(StringDecoder.GetString(1701353130) + item.TypeName);
						bDisable = true;
						break;
					}
				}

				UpgradeButton.IsEnabled = !bDisable;
			}
			catch (Exception ex)
			{
				Logger.LogException(ex);
				throw ex;
			}
			finally
			{
				Logger.LogDebug(StringDecoder.GetString(1701356213));
			}

			Logger.LogDebug(StringDecoder.GetString(1701356213));
		}

		#region 

		/// <summary>
		/// ファームウェアファイル名変更時にアップグレードボタンの有効無効を更新する
		/// </summary>
		private void OnFirmwareFileNameChanged()
		{
			Logger.LogDebug(StringDecoder.GetString(1701351724));
			CheckFirmwareFileNameExists();
		}

		/// <summary>
		/// 機器ごとのファームウェアアップグレードを実行する
		/// </summary>
		private bool ExecuteFirmwareUpgrade(StationType stationType)
		{
			Logger.LogDebug(StringDecoder.GetString(1701351697));
			// Exceptions other than ConfigException propagate out of the loop to
			// FirmwareUpgradeProcess.
			return CreateFirmwareLoader(stationType);
		}

		private void OpenOutOfMemoryExMessageDialog()
		{
			var errorMessage = LocalizationResources.GetMessage(StringDecoder.GetString(1701352911));
			var dialog = new MessageDialog(MessageDialog.MessageDialogKind.Error, errorMessage, true)
			{
				// 親のDialogを指定
				Owner = GetWindow(this)
			};
			//ダイアログを表示する
			dialog.ShowDialog();
		}

		/// <summary>
		/// タイプキーが設定されているか
		/// </summary>
		private bool IsValidTypeKey(StationType stationType)
		{
			// Null and empty keys both count as missing.
			return !string.IsNullOrEmpty(stationType.TypeKey);
		}

		/// <summary>
		/// 処理途中のエラーメッセージを表示する
		/// </summary>
		private void OpenTransferMiddleWayErrorDialog(string title)
		{
			var dialog = new MessageDialog(MessageDialog.MessageDialogKind.Error, title, true)
			{
				// 親のDialogを指定
				Owner = GetWindow(this)
			};
			//ダイアログを表示する
			dialog.ShowDialog();
		}

		/// <summary>
		/// 対象一覧の表示を更新する
		/// </summary>
		private void UpdateViewFirmwareFileNameToTargetItems()
		{
			// Rebuilds the item views so that status changes on the bound targets appear.
			StationList.Items.Refresh();
		}

		private void OpenOtherExMessageDialog()
		{
			var errorMessage = LocalizationResources.GetFallbackText();
			var dialog = new MessageDialog(MessageDialog.MessageDialogKind.Error, errorMessage, true)
			{
				// 親のDialogを指定
				Owner = GetWindow(this)
			};
			//ダイアログを表示する
			dialog.ShowDialog();
		}

		#endregion
	}
}
