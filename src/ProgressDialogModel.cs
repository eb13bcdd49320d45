/*
 * Holds the state shown by the progress dialog. Only ProcessingMessage, Percentage and
 * ProgressBarValue raise PropertyChanged, and each raises it only when its value really changes.
 * Setting ProcessedCount derives both the "n/total" text and the bar value, and setting
 * CanCloseDialog to true runs the OnCanCloseDialogChanged callback.
 */
using System;
using FirmwareUpgradeTool.Model;

// 処理中ダイアログの表示モデル
public sealed class ProgressDialogModel : NotifyPropertyChangedModelBase
{
    // 処理中メッセージ
    private string processingMessage;
    // プログレスバー表示
    private bool isShowProgressBar;
    // キャンセル中メッセージ
    private string cancelingMessage;
    // キャンセル中表示
    private bool isShowCanceling;
    // 全体件数
    private int totalCount;
    // 進捗表示
    private string percentage;
    // プログレスバーの値
    private int progressBarValue;
    // ダイアログを閉じられるか
    private bool canCloseDialog;
    // キャンセルが押されたか
    private bool isCancelClicked;
    // ダイアログを閉じられるようになった時の処理
    private Action onCanCloseDialogChanged;
    // 処理済み件数
    private int processedCount = -1;
    // エラー件数
    private int errorCount;

    // 処理中メッセージ
    public string ProcessingMessage
    {
        get
        {
            return processingMessage;
        }
        set
        {
            if (value == processingMessage)
            {
                return;
            }
            processingMessage = value;
            RaisePropertyChanged(nameof(ProcessingMessage));
        }
    }

    // プログレスバー表示
    public bool IsShowProgressBar
    {
        get
        {
            return isShowProgressBar;
        }
        set
        {
            // This setter, like those of CancelingMessage, IsShowCanceling, TotalCount, ErrorCount
            // and IsCancelClicked, raises no PropertyChanged, so a binding is not told about later
            // changes.
            isShowProgressBar = value;
        }
    }

    // キャンセル中メッセージ
    public string CancelingMessage
    {
        get
        {
            return cancelingMessage;
        }
        set
        {
            cancelingMessage = value;
        }
    }

    // キャンセル中表示
    public bool IsShowCanceling
    {
        get
        {
            return isShowCanceling;
        }
        set
        {
            isShowCanceling = value;
        }
    }

    // 全体件数
    public int TotalCount
    {
        get
        {
            return totalCount;
        }
        set
        {
            totalCount = value;
        }
    }

    // 処理済み件数
    public int ProcessedCount
    {
        get
        {
            return processedCount;
        }
        set
        {
            // The field starts at -1, so a first assignment of 0 counts as a change and already
            // produces the "0/total" text.
            if (value == processedCount)
            {
                return;
            }
            processedCount = value;
            // With TotalCount zero or negative, the count is stored but no text or bar value is
            // computed, which also avoids dividing by zero. TotalCount has to be set first,
            // because changing it alone recomputes nothing.
            if (TotalCount <= 0)
            {
                return;
            }
            Percentage = string.Format("{0}/{1}", ProcessedCount, TotalCount);
            // Integer division truncates: 3 of 8 gives the text 3/8 and a bar value of 300 / 8 =
            // 37.
            ProgressBarValue = processedCount * 100 / TotalCount;
        }
    }

    // エラー件数
    public int ErrorCount
    {
        get
        {
            return errorCount;
        }
        set
        {
            errorCount = value;
        }
    }

    // 進捗表示
    public string Percentage
    {
        get
        {
            return percentage;
        }
        set
        {
            if (value == percentage)
            {
                return;
            }
            percentage = value;
            RaisePropertyChanged(nameof(Percentage));
        }
    }

    // プログレスバーの値
    public int ProgressBarValue
    {
        get
        {
            return progressBarValue;
        }
        set
        {
            if (value == progressBarValue)
            {
                return;
            }
            progressBarValue = value;
            RaisePropertyChanged(nameof(ProgressBarValue));
        }
    }

    // ダイアログを閉じられるか
    public bool CanCloseDialog
    {
        get
        {
            return canCloseDialog;
        }
        set
        {
            canCloseDialog = value;
            // The callback fires on each assignment of true, even when the flag is already true,
            // and never on false; it runs on the thread that sets the property.
            if (canCloseDialog)
            {
                OnCanCloseDialogChanged?.Invoke();
            }
        }
    }

    // キャンセルが押されたか
    public bool IsCancelClicked
    {
        get
        {
            return isCancelClicked;
        }
        set
        {
            if (value == isCancelClicked)
            {
                return;
            }
            isCancelClicked = value;
        }
    }

    // ダイアログを閉じられるようになった時の処理
    public Action OnCanCloseDialogChanged
    {
        get
        {
            return onCanCloseDialogChanged;
        }
        set
        {
            onCanCloseDialogChanged = value;
        }
    }
}
