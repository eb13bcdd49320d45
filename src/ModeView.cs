/*
 * Base control holding one station-list model, stored and read through plain methods with no other
 * logic.
 */
using System.Windows.Controls;

// 機器一覧を表示する画面の基底クラス
public class ModeView : UserControl
{
    // 画面が表示する機器一覧のモデル
    private StationListViewModel resource;

    // 機器一覧のモデルを取得する
    public StationListViewModel GetResource()
    {
        return resource;
    }

    // 機器一覧のモデルを設定する
    public void SetResource(StationListViewModel value)
    {
        resource = value;
    }
}
