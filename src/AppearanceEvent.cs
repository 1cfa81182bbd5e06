/*
 * Switches a set of GameObjects in two stages when the event fires. They go at once to
 * isEventStartAppearence, then after startTime seconds a delayed Invoke sets them to the opposite.
 * Scene load and EventInit both put the objects back to isSceneStartAppearence.
 */
using UnityEngine;

public class AppearanceEvent : EventBase ,IEvent
{
    //実際に出現させるObjの設定
    [SerializeField] private GameObject[] appearenceObj;

    //初期状態での出現スタイルの設定
    [SerializeField] private bool isSceneStartAppearence;

    //イベントの初期化で有効になる値の設定
    [SerializeField] protected bool isEventStartAppearence;

    //切り替えまでの時間
    [SerializeField] private float startTime;

    void Start()
    {
        //シーンロード時にObjectのisActiveを変更
        foreach (var obj in appearenceObj)
        {
            obj.SetActive(isSceneStartAppearence);

        }

    }

    void Update()
    {
        
    }

    public override void SetActive(bool isActive)
    {
        base.SetActive(isActive);
        //イベントの始まりの時のオブジェクトのisActiveを設定
        foreach (var obj in appearenceObj)
        {
            obj.SetActive(isEventStartAppearence);

        }
        // Invoke finds Active by its name, so renaming Active breaks the delayed switch; EventInit
        // cancels it by the same string.
        Invoke("Active", startTime);

    }

    /// <summary>
    /// Restores the scene-load state and cancels an Active call still pending from Invoke.
    /// </summary>
    public override void EventInit()
    {
        base.EventInit();
        CancelInvoke("Active");

        //EventInit()が呼ばれたときイベント発生前の状態にセット
        foreach(var obj in appearenceObj)
        {
            obj.SetActive(isSceneStartAppearence);
        }
    }

    public void Active()         //遅延メソッド
    {
        foreach (var obj in appearenceObj)
        {
            // Example: with isEventStartAppearence false, the objects are hidden when the event
            // fires and shown startTime seconds later.
            obj.SetActive( ! isEventStartAppearence);            //出現、非出現の切り替え
        }
    }


}
