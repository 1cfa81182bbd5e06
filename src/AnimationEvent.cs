/*
 * Drives one Animator bool from the event's state: it gets the configured start value on Awake and
 * on EventInit, and the isActive flag on each SetActive.
 */
using UnityEngine;

public class AnimationEvent : EventBase, IEvent
{
    [SerializeField] private string animationBoolName;
    [SerializeField] public bool StartAnimationBool;

    private Animator anim;

    protected override void Awake()
    {
        base.Awake();
        //初めのアニメーションをセット
        anim = GetComponent<Animator>();   //アニメーターの取得
        anim.SetBool(animationBoolName, StartAnimationBool);
    }

    public override void SetActive(bool isActive)
    {
        base.SetActive(isActive);

        //アニメーションの再生または終了
        anim.SetBool(animationBoolName, isActive);
    }

    public override void EventInit()         //イベントの初期地の設定
    {
        base.EventInit();
        // This matches the value set in Awake, so a reset returns the animation to its scene-load
        // pose.
        anim.SetBool(animationBoolName, StartAnimationBool);
    }
}
