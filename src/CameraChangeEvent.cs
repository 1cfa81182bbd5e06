/*
 * Switches a set of camera objects to the opposite of their start state when the event fires.
 * After camHideTime seconds it calls EventInit by name to switch them back.
 */
using UnityEngine;

public class CameraChangeEvent : EventBase, IEvent
{
    //切り替えるカメラ
    [SerializeField] private GameObject[] appearenceObj;

    //カメラを隠す時間(有効にする時間)
    [SerializeField] private float camHideTime;

    //最初の状態でアクティブにするかどうか
    [SerializeField] private bool isStartAppearence;



    void Start()
    {
        //どのカメラを有効にするか
        foreach (var obj in appearenceObj)
        {
            obj.SetActive(isStartAppearence);
        }
    }

    void Update()
    {

    }

    public override void SetActive(bool isActive)
    {
        base.SetActive(isActive);
        
        //カメラをイベント開始時に有効にするか
        foreach (var obj in appearenceObj)
        {
            obj.SetActive(!isStartAppearence);

        }

        //何秒後に初期化するか
        Invoke("EventInit", camHideTime);

    }

    public override void EventInit()
    {
        base.EventInit();

        //初期化の時に設定したカメラを有効にするかの初期値を設定
        foreach (var obj in appearenceObj)
        {
            obj.SetActive(isStartAppearence);
        }
    }

}
