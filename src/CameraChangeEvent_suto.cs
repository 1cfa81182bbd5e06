/*
 * Runs a camera event that starts on its own. On activation the objects in appearenceObj flip to
 * the opposite of their starting visibility. After camHideTime, EventInit restores them and shows
 * the boss's one-line speech UI. Update then schedules Explationtime while the speech flag is set,
 * and Explationtime hides the speech and clears the flag.
 */
using Cinemachine;
using UnityEngine;

//　自動トリガーのカメラ位置変更イベント //
public class CameraChangeEvent_suto : EventBase, IEvent
{
    [SerializeField] GameObject[] appearenceObj;  //　カメカが戻ったら消えるオブジェクト
    [SerializeField] float camHideTime;         //　カメラ位置が変わってから待つ時間
    [SerializeField] bool isStartAppearence;    //　最初から表示されているか否か
    [SerializeField] float ExplationTime;       // ボスの一言セリフ　表示時間調整
    bool explation1;                            // ボスの一言セリフ　表示開始判定
    [SerializeField] public GameObject BOSS_explation; //　ボスの一言セリフ　UI

    void Start()
    {
        foreach (var item in appearenceObj)
        {
            item.SetActive(isStartAppearence);
        }
        explation1 = false;
        BOSS_explation.SetActive(false);
    }

    void Update()
    {
        if (explation1)
        {
            Invoke("Explationtime", ExplationTime);
        }
    }

    /// <summary>
    /// 次に呼び出されるクラスのSetActiveをオーバーライド
    /// </summary>
    /// <param name="isActive"></param>
    public override void SetActive(bool isActive)
    {
        base.SetActive(isActive);
        foreach (var item in appearenceObj)
        {
            item.SetActive(!isStartAppearence);
        }
        // Invoke looks the method up by its name string, so renaming EventInit stops this delayed
        // call without a compile error.
        Invoke("EventInit", camHideTime);
    }

    /// <summary>
    /// 指定時間後にActiveを切り替える
    /// </summary>
    public override void EventInit()
    {
        base.EventInit();
        foreach (var item in appearenceObj)
        {
            item.SetActive(isStartAppearence);
        }

        explation1 = true;
        BOSS_explation.SetActive(true);
    }

    // ボスの一言セリフ　UI表示終了
    void Explationtime()
    {
        BOSS_explation.SetActive(false);
        explation1 = false;
    }
}
