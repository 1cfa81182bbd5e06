/*
 * Turns the player's physics contacts into gameplay and sound. Touching an enemy or weak point
 * knocks the player back. During a grapple it also plays the attack sound, sets BackRoling for 0.2
 * s and raises comboCount, and only an enemy also takes damage; outside a grapple, an enemy
 * contact plays the damage sound. A cloud touched in boss mode stores its height and starts the
 * cloud return. Any contact made during a grapple sets isCollisionOther. Triggers handle the
 * sounds for passing through leaves and move the respawn point. nowPos is refreshed in both Update
 * and FixedUpdate so that each sound plays at the player's current position.
 */
using CriWare;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class PCollisionChecker : MonoBehaviour
{
    PIvyMover pIvyMover;
    PMover pMover;
    PStatus pStatus;
    PState pState;
    Animator animator;
    Rigidbody rb;
    private Vector3 nowPos;
    private SoundManager_01 soundMgr;
    private CriAtomSource atomSource;
    private CriAtomSource passLeafLoopSource;

    void Awake()
    {
        soundMgr = GameObject.Find("CRIAtom").GetComponent<SoundManager_01>();
    }

    void Start()
    {
        pIvyMover = GetComponent<PIvyMover>();
        pMover = GetComponent<PMover>();
        pState = GetComponent<PState>();
        pStatus = GetComponent<PStatus>();
        animator = GetComponent<Animator>();
        rb = GetComponent<Rigidbody>();
        // One looping source is created in Start with this object as its parent. PassLeaf enter
        // and exit then start and stop that same source.
        passLeafLoopSource = soundMgr.GetCreatedPfCASourceWithParent(nowPos, gameObject, (int)SoundManager_01.SEType.SE_PASS_LOOP);
    }

    private void Update()
    {
        nowPos = transform.position;
    }

    void FixedUpdate()
    {
        nowPos = transform.position;
    }

    private void OnCollisionEnter(Collision collision)
    {
        if (collision.gameObject.tag == "Enemy")
        {
            // Knockback happens on every enemy contact, grappling or not. Only the sound and the
            // follow-up steps depend on the grapple.
            pMover.KnockBack(collision);
            if (pState.isDuringGrapple)
            {
                atomSource = soundMgr.GetCreatedPfCASource(nowPos, (int)SoundManager_01.SEType.SE_ATTACKED);
                atomSource.Play();
                Animation("BackRoling", true);
                // The delay counts scaled time, so the reset to false waits while the game is
                // paused.
                StartCoroutine(DelayCoroutine(0.2f, () => { Animation("BackRoling", false); }));
                // PEnhancer spots this change in its next Update and applies the combo bonus.
                pStatus.comboCount++;
                // Every object tagged "Enemy" must carry an Enemy component, or this line throws.
                collision.gameObject.GetComponent<Enemy>().Damage(pStatus._attackPower);
            }
            else
            {
                atomSource = soundMgr.GetCreatedPfCASource(nowPos, (int)SoundManager_01.SEType.SE_DAMAGED);
                atomSource.Play();
            }
        }
        if (collision.gameObject.tag == "WeakPoint")
        {
            // Weak points use a fixed knockback of 120 and deal no damage here, but a hit during a
            // grapple still counts toward the combo.
            pMover.BossKnockBack(collision, 120f);
            if (pState.isDuringGrapple)
            {
                atomSource = soundMgr.GetCreatedPfCASource(nowPos, (int)SoundManager_01.SEType.SE_ATTACKED);
                atomSource.Play();
                Animation("BackRoling", true);
                StartCoroutine(DelayCoroutine(0.2f, () => { Animation("BackRoling", false); }));
                pStatus.comboCount++;
            }
        }
        if (collision.gameObject.CompareTag("Cloud") &&
            pState.isBoss && !pState.isDuringCloudReturn)
        {
            pMover.cloudHeight = nowPos.y;
            pState.isDuringCloudReturn = true;
            atomSource = soundMgr.GetCreatedPfCASource(nowPos, (int)SoundManager_01.SEType.SE_CLOUD_TOUCHED);
            atomSource.Play();
        }
        // This is checked for every collision, whatever the tag, after the tag-specific handling
        // above.
        if (pState.isDuringGrapple)
        {
            pState.isCollisionOther = true;
        }
    }

    private void OnCollisionStay(Collision collision)
    {
        // With several contacts, the value is whichever collider reported last. On exit it becomes
        // null whichever collider left.
        pIvyMover.nowColObj = collision.gameObject;
    }

    private void OnCollisionExit(Collision collision)
    {
        pIvyMover.nowColObj = null;
    }

    private void OnTriggerEnter(Collider other)
    {
        if (other.gameObject.CompareTag("PassLeaf"))
        {
            atomSource = soundMgr.GetCreatedPfCASource(nowPos, (int)SoundManager_01.SEType.SE_PASS);
            atomSource.Play();
            passLeafLoopSource.Play();
        }
        if (other.gameObject.CompareTag("RespornPoint"))
        {
            pStatus.respornPoint.position = other.gameObject.transform.position;
        }
    }
    private void OnTriggerExit(Collider other)
    {
        if (other.gameObject.CompareTag("PassLeaf"))
        {
            atomSource = soundMgr.GetCreatedPfCASource(nowPos, (int)SoundManager_01.SEType.SE_PASS);
            atomSource.Play();
            passLeafLoopSource.Stop();
        }
    }

    private void Animation(string name)
    {
        animator.SetTrigger(name);
    }
    private void Animation(string name, bool argbool)
    {
        animator.SetBool(name, argbool);
    }
    private void Animation(string name, float num)
    {
        animator.SetFloat(name, num);
    }

    private IEnumerator DelayCoroutine(float delayTime, System.Action action)
    {
        yield return new WaitForSeconds(delayTime);
        action?.Invoke();
    }
}
