/*
 * Base window for dialogs. On every Loaded event it localizes its visual tree and applies the
 * display font, and it only logs a failure. Derived windows can override that step or hide the
 * title bar.
 */
using System;
using System.Windows;
using Converters;

// ダイアログの基底クラス
public class DialogWindowBase : Window
{
    public DialogWindowBase()
    {
        Loaded += OnLoaded;
    }

    // 表示時に画面の文言と表示フォントを設定する
    protected virtual void OnLoaded(object sender, RoutedEventArgs e)
    {
        Logger.LogDebug("開始");

        try
        {
            LocalizationResources.LocalizeVisualTree(this);

            FontFamily = LocalizationResources.DisplayFont;
        }
        catch (Exception ex)
        {
            Logger.LogException(ex);
        }
        finally
        {
            Logger.LogDebug("終了");
        }
    }

    // タイトルバーの表示を切り替える
    protected void ShowTitleBar(bool show)
    {
        WindowStyle = show ? WindowStyle.SingleBorderWindow : WindowStyle.None;
    }
}
