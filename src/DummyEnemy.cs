/*
 * On its first physics step it starts a looping sound parented to itself. Once IsAlive reports
 * false, it explodes and destroys itself; until then it runs Detection each step. Update mirrors
 * pauses onto the loop sound, and Damage takes power off hp outside the cooldown. Collisions do
 * nothing.
 */
using UnityEngine;

/// <summary>
/// Enemy that holds its place when the player is within detectionDist and otherwise drifts slowly
/// back to its start position.
/// </summary>
public class DummyEnemy : Enemy
{
    [SerializeField]
    private float detectionDist;

    [SerializeField, Header("死んだときの爆発エフェクト")]
    private GameObject explosionEffect;

    [SerializeField]
    private SoundManager_01 soundMgr;

    private CriWare.CriAtomSource atomSource;
    private CriWare.CriAtomSource atomLoopSource;

    private Vector3 startPos;
    private int mode;
    /// <summary>
    /// The Inspector speed saved at Start, restored whenever the enemy is not returning home.
    /// </summary>
    private float defaultMoveSpeed;

    private bool isIdle;

    private void Awake()
    {
        soundMgr = GameObject.Find("CRIAtom").GetComponent<SoundManager_01>();
    }

    void Start()
    {
        Constract();
        startPos = transform.position;
        mode = 0;
        defaultMoveSpeed = moveSpeed;
        isIdle = true;
        gameObject.GetComponent<Animator>().SetBool("isIdle" ,isIdle);
    }

    protected override void FixedUpdate()
    {
        // 基盤クラスのFixedUpdateを使用
        base.FixedUpdate();
        // Created on the first physics step. Update skips all pause handling until it exists.
        if(atomLoopSource == null)
        {
            Vector3 pos = transform.position;
            atomLoopSource= soundMgr.GetCreatedPfCASourceWithParent(pos, gameObject, 22);
            atomLoopSource.Play();
        }
        // Death spawns the explosion, stops the loop and destroys the object, skipping Detection.
        if (!IsAlive())
        {
            InstanceExplosionEffect();
            atomLoopSource.Stop();
            Destroy(gameObject);
            return;
        }
        if(mode == 0)
        {
            Detection();
        }
        else
        {
            mode= 0;
        }
    }

    // Pauses follow timeScale here, since FixedUpdate does not run while timeScale is 0.
    protected override void Update()
    {
        base.Update();
        if(atomLoopSource == null)
        {
            return;
        }
        if(Time.timeScale == 0){
            atomLoopSource.Pause(true);
        } else {
            // Only resumes a source that is actually paused.
            if(atomLoopSource.IsPaused()){
                atomLoopSource.Pause(false);
            }
        }
    }

    private void Detection()
    {
        if ( distanceOfPlayer <= detectionDist)
        {
            isIdle = false;
            gameObject.GetComponent<Animator>().SetBool("isIdle" ,isIdle);
            moveSpeed = defaultMoveSpeed;
            // Holds in place: a return move still running would carry it past its start.
            if(isMove)
            {
                HardStopMove();
            }
        }
        else
        {
            // Returns at speed 1 along the raw offset, so from 3 units away the vector has length
            // 3. Within 0.5 units the enemy stops and its speed is restored.
            if(Vector3.Distance(startPos, transform.position) >= 0.5f)
            {
                moveSpeed = 1.0f;
                ContinueMoveByVec(startPos - transform.position);
            }
            else
            {
                moveSpeed = defaultMoveSpeed;
                HardStopMove();
            }
        }
    }

    private void InstanceExplosionEffect()
    {
        Vector3 pos = transform.position;
        Instantiate(explosionEffect, pos, Quaternion.identity);
        atomSource = soundMgr.GetCreatedPfCASource(pos, 19);
        atomSource.Play();
    }

    protected override void OnCollisionEnter(Collision collision)
    {
    }

    // 被ダメ処理
    public override void Damage(int power)
    {
        // Hits during the cooldown are ignored. Otherwise power comes straight off hp and the
        // cooldown restarts.
        if(damageCoolTime > 0.0f)return;
        // 体力が削られる
        hp -= power;
        // クールタイムリセット
        damageCoolTime = defaultDamageCoolTime;
    }
}
