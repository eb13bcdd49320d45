/*
 * Starts the WPF application. It sets global paths and logging and picks a UI culture from the OS
 * culture, falling back to a default when the culture is not in a fixed list. A named mutex limits
 * the app to a single instance. The app then copies config files into the app-data folder and
 * loads the settings. It checks that the language list is non-empty with at most one display
 * language, then loads the per-language resource files and network adapters. The main window runs
 * only after this succeeds. On exit, the loaded settings are written back and the mutex is
 * released.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Windows;
using System.Windows.Markup;
using FirmwareUpgradeTool.Model;
using SupportTool.ConfigFiles.MainDataList;
using static SupportTool.Commons.SSCommon;

namespace Converters
{
	/// <summary>
	/// UpgradeApplication.xaml の相互作用ロジック
	/// </summary>
	public sealed partial class UpgradeApplication : Application
	{
		/// <summary>
		/// Non-null only while this process owns the mutex, which tells the finally block in Main
		/// whether to release it.
		/// </summary>
		private static Mutex _singleStartMutex;

		// 設定ファイル（起動時に Config フォルダからコピーされる）
		private static readonly string SettingFilePath = Path.Combine(PathProvider.AppDataDirectory(), "AppSetting.xml");

		/// <summary>
		/// WPF requires the UI thread to be single-threaded apartment.
		/// </summary>
		[STAThread]
		public static void Main()
		{
			try
			{
				var app = new UpgradeApplication();
				app.InitializeComponent();

				// パスセットアップ
				g_ProgramDataPath = PathProvider.DataRootDirectory();
				g_ApplicationPath = PathProvider.BaseDirectory();

				// Enabled before the first log call, so startup messages are recorded.
				SupportData.bWriteLog = true;
				SupportData.bInfoWriteLog = true;

				Logger.LogInfo(StringDecoder.GetString(1701356856));
				Logger.LogInfo(StringDecoder.GetString(1701356817) + Assembly.GetExecutingAssembly().GetName().Version + StringDecoder.GetString(1701356801));

				// 起動時の言語設定
				var language = CultureInfo.CurrentCulture.Name;

				// The OS culture must match one of the listed names exactly. Otherwise the first
				// listed name is used as the fallback.
				if (new[] { StringDecoder.GetString(1701356921), StringDecoder.GetString(1701356909), StringDecoder.GetString(1701356897), StringDecoder.GetString(1701356885), StringDecoder.GetString(1701356873), StringDecoder.GetString(1701356989), StringDecoder.GetString(1701356977) }.Contains(language))
				{
					Logger.LogInfo(StringDecoder.GetString(1701356965) + language);

					//システム使用言語の言語ファイル読み込み
					LocalizationResources.CurrentResource.SetCulture(language);
				}
				else
				{
					Logger.LogWarning(StringDecoder.GetString(1701357032) + language);

					//未対応言語を使用時は既定の言語ファイル読み込み
					LocalizationResources.CurrentResource.SetCulture(StringDecoder.GetString(1701356921));
				}


				// アプリケーションの二重起動防止チェック
				var createdNew = false;

				// Mutex インスタンスの作成
				_singleStartMutex = new Mutex(false, StringDecoder.GetString(1701356584));
				// WaitOne(0) returns at once. AbandonedMutexException means the previous owner
				// ended without releasing, and this thread still gains ownership, so it counts as
				// the first instance.
				try
				{
					// 待たずに自分の所有権を要求
					createdNew = _singleStartMutex.WaitOne(0, false);
				}
				catch (AbandonedMutexException)
				{
					// Mutex を開放しないままアプリケーションが終了したとき
					// このルートできます。
					createdNew = true;
				}

				// すでに起動している場合はアプリケーション起動失敗のメッセージボックスを表示
				if (!createdNew)
				{
					Logger.LogWarning(StringDecoder.GetString(1701356547));
					var message = LocalizedStrings.AlreadyRunningMessage();
					var errorDialog = new MessageDialog(MessageDialog.MessageDialogKind.Error, message, false);

					errorDialog.WindowStartupLocation = WindowStartupLocation.CenterScreen;
					errorDialog.ShowDialog();

					// This process never owned the mutex, so the handle is only closed. Nulling it
					// makes the finally block skip ReleaseMutex.
					_singleStartMutex.Close();
					_singleStartMutex = null;
					return;
				}

				// 作成されている場合は初期化を実行し、メインウィンドウを起動する
				InitializeConfigFileAndSettingFile();
				// Set only after the configuration has loaded, since any exception from it skips
				// Run.
				app.StartupUri = new Uri(StringDecoder.GetString(1701356650), UriKind.Relative);
				// Blocks until the application shuts down. After that, the finally block saves the
				// settings.
				app.Run();
			}
			catch (Exception ex)
			{
				Logger.LogException(ex);

				var errorMessage = LocalizationResources.GetFallbackText();
				var errorDialog = new MessageDialog(MessageDialog.MessageDialogKind.Error, errorMessage, false);

				errorDialog.WindowStartupLocation = WindowStartupLocation.CenterScreen;
				errorDialog.ShowDialog();
			}
			finally
			{
				try
				{
					// A null config means the settings were never loaded, for example when the
					// file is missing. A failure while writing is only logged, so cleanup
					// continues.
					if (NetworkAdapterContext.GetConfig() != null)
					{
						XmlFileSerializer.WriteXml<AppSettings>(SettingFilePath, NetworkAdapterContext.GetConfig());
					}
				}
				catch (Exception ex)
				{
					Logger.LogException(ex);
				}

				// Released only when this process acquired the mutex.
				if (_singleStartMutex != null)
				{
					_singleStartMutex.ReleaseMutex();
					_singleStartMutex.Close();
					_singleStartMutex = null;
				}

				Logger.LogInfo(StringDecoder.GetString(1701356621));
			}
		}

		/// <summary>
		/// 起動時の設定ファイル読み込みを行う
		/// </summary>
		private static void InitializeConfigFileAndSettingFile()
		{
			// Copies Config into app data, then loads the settings and language files in order.
			// Exceptions reach Main, which skips Run.
			try
			{
				// フォルダチェック
				PathProvider.CopyDirectoryContents(PathProvider.ConfigDirectory(), PathProvider.AppDataDirectory(), true, false);

				// 一時フォルダ内に残っているファイルを削除する
				var leftoverTempFilePath = Path.GetTempPath() + StringDecoder.GetString(1701356714);
				// Removes a file left in the temp folder by an earlier run before anything else
				// uses it.
				if (System.IO.File.Exists(leftoverTempFilePath))
				{
					System.IO.File.Delete(leftoverTempFilePath);
				}

				// 設定ファイルの存在チェック
				if (!System.IO.File.Exists(SettingFilePath))
				{
					// A missing settings file shows an error and returns without loading anything.
					// The app still starts with no settings and the startup culture.
					Logger.LogWarning(StringDecoder.GetString(1701356687) + SettingFilePath);
					var errorMessage = LocalizedStrings.SettingFileMissingMessage();
					var errorDialog = new MessageDialog(MessageDialog.MessageDialogKind.Error, errorMessage, false);

					errorDialog.WindowStartupLocation = WindowStartupLocation.CenterScreen;
					errorDialog.ShowDialog();

					return;
				}

				// 設定ファイル読み込み
				NetworkAdapterContext.SetConfig(XmlFileSerializer.ReadXml<AppSettings>(SettingFilePath));

				// Runs right after the settings are read and before the language list is
				// validated.
				SettingsSaver.SaveSettings();

				// 対応言語リストと表示言語のチェック
				if ((NetworkAdapterContext.GetConfig().SupportLanguages == null) || !CollectionValidator.HasItems(NetworkAdapterContext.GetConfig().SupportLanguages) || (NetworkAdapterContext.GetConfig().SupportLanguages.Count(x => x.IsDisplayLanguage) > 1))
				{
					// ここに来るときはおそらく設定ファイル内で不正データがあるかと
					throw new ConfigException(StringDecoder.GetString(1701356752));
				}

				// 言語リスト課表示言語情報登録
				var displayMembers = new Dictionary<string, ResourceDocument>();
				var messages = new Dictionary<string, ResourceDocument>();

				// The first language marked for display. Validation allows at most one, and none
				// keeps the culture chosen in Main.
				Language displayLanguage = null;

				foreach (var supportLanguage in NetworkAdapterContext.GetConfig().SupportLanguages)
				{
					// カルチャ名チェック
					try
					{
						// Throws for an unknown culture name, and the error is wrapped as a
						// ConfigException.
						System.Globalization.CultureInfo.CreateSpecificCulture(supportLanguage.CultureName);
					}
					catch (Exception ex)
					{
						throw new ConfigException(StringDecoder.GetString(1701357429) + supportLanguage.CultureName, ex);
					}

					// リソースファイル（言語ファイル） 取り込み
					displayMembers.Add(supportLanguage.CultureName, XmlFileSerializer.ReadXml<ResourceDocument>(string.Format(Path.Combine(PathProvider.AppDataDirectory(), "DisplayMember_{0}.xml"), supportLanguage.CultureName)));
					// For the culture name en-US, this reads Message_en-US.xml from app data. A
					// repeated culture name makes Add throw, which is handled by the generic
					// catch.
					messages.Add(supportLanguage.CultureName, XmlFileSerializer.ReadXml<ResourceDocument>(string.Format(Path.Combine(PathProvider.AppDataDirectory(), "Message_{0}.xml"), supportLanguage.CultureName)));

					// 表示言語チェック
					if (supportLanguage.IsDisplayLanguage && (displayLanguage == null))
					{
						displayLanguage = supportLanguage;
						Logger.LogInfo(StringDecoder.GetString(1701357390) + displayLanguage.CultureName);
					}
				}

				// 言語リスト課表示言語情報登録
				LocalizationResources.DisplayMembers = displayMembers;
				// Assigned only after every language file has been read, so a failure partway
				// through leaves the previous resources in place.
				LocalizationResources.Messages = messages;

				// 表示言語設定情報が存在する場合は読み込み
				if (displayLanguage != null)
				{
					// The configured display language replaces the OS-based culture chosen in
					// Main.
					Logger.LogInfo(StringDecoder.GetString(1701357467) + displayLanguage.CultureName);
					// 既定の言語は存在する言語ファイルから読み込む
					LocalizationResources.CurrentResource.SetCulture(displayLanguage.CultureName);
				}

				// ネットワークアダプタ初期化
				NetworkAdapterContext.NetworkAdapters = NetworkAdapterLoader.LoadAdapters(NetworkAdapterContext.GetConfig().TargetNetworkAdapter);

				// ネットワークアダプタ情報無しはアプリケーションは起動するにして注記のみ
				if ((NetworkAdapterContext.NetworkAdapters == null) || !(NetworkAdapterContext.NetworkAdapters.Any()))
				{
					// The app still starts with no adapters, and the user is only warned.
					Logger.LogWarning(StringDecoder.GetString(1701357562));
					var noAdapterMessage = LocalizationResources.GetMessage(StringDecoder.GetString(1701357526));
					var dialog = new MessageDialog(MessageDialog.MessageDialogKind.Error, noAdapterMessage, true);

					dialog.WindowStartupLocation = WindowStartupLocation.CenterScreen;
					//ダイアログを表示する
					dialog.ShowDialog();
				}
			}
			catch (ConfigException expectedEx)
			{
				// Shows the configuration error and rethrows. Main then logs it again, shows its
				// fallback message and never calls Run.
				Logger.LogException(expectedEx);
				var errorMessage = LocalizedStrings.ConfigErrorMessage();
				var dialog = new MessageDialog(MessageDialog.MessageDialogKind.Error, errorMessage, false);

				dialog.WindowStartupLocation = WindowStartupLocation.CenterScreen;
				dialog.ShowDialog();

				throw;
			}
			catch (Exception ex)
			{
				// Rethrown to Main, which shows the fallback error and does not start the main
				// window.
				Logger.LogException(ex);
				throw ex;
			}
		}
	}
}
