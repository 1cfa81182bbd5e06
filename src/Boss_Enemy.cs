/*
 * Runs a boss fight as a state machine of coroutines. Update starts the encounter once: it fades
 * the field music, then after timed delays plays the battle music, sounds and effects and sets
 * BattleStart. FixedUpdate maps bossState to a coroutine through ChangeActionByState and starts it
 * only after ChangeState has raised actionFlag, so a state's coroutine starts once per entry. Idle
 * flies back to defaultPos and then enters nextAttack, and the attacks rotate Tackle, Missile,
 * Bombing. Tackle leads to Stan only when the boss hits a BossTree-tagged object while canStan is
 * set, and damage during the stun can end it early.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class Boss_Enemy : Enemy
{
    [SerializeField]
    [Header("この敵が攻撃するプレイヤーとの距離")]
    private float attackDistance;

    [SerializeField]
    [Header("この敵が回転するプレイヤーとの距離")]
    private float rotationDistance;

    [SerializeField]
    [Header("敵の攻撃間隔")]
    private float defAttackTime;
    private float attackTime;

    [SerializeField]
    [Header("死んだときの爆発エフェクト")]
    private GameObject explosionEffect;

    [SerializeField]
    [Header("この敵の回転(旋回)速度")]
    private float rotSpeed;
    private bool canAttack;

    private bool isAttack;
    private bool afterAttack;
    private bool endAttack;
    private bool isDefence;
    private bool canMove;
    public bool canCounter;
    public bool colEnemy;

    private CriWare.CriAtomSource atomSource;
    private CriWare.CriAtomSource atomLoopSource;

    [SerializeField]
    private SoundManager_01 soundMgr;

    // Animator
    private Animator anim;

    // 瞳オブジェクト
    [SerializeField]
    private EnemyEye eyeLight_R;
    [SerializeField]
    private EnemyEye eyeLight_L;
    [SerializeField]
    private ParticleSystem eyeLightEffect_R;
    [SerializeField]
    private ParticleSystem eyeLightEffect_L;
    private bool onEyeLIght;

    /// <summary>
    /// HDR colours with the alpha channel shown in the Inspector, as ColorUsage(true, true)
    /// requests.
    /// </summary>
    [SerializeField, ColorUsage(true, true)]
    private Color befAttack;

    [SerializeField, ColorUsage(true, true)]
    private Color inAttack;

    public enum BossState
    {
        Idle, Stan, Tackle, Missile, Bombing
    }

    /// <summary>
    /// Signature shared by the state coroutines, so ChangeActionByState can pick one and
    /// FixedUpdate can start it.
    /// </summary>
    delegate IEnumerator StateAction();
    StateAction sAction;

    /// <summary>
    /// Raised by Start and ChangeState. FixedUpdate starts sAction while it is set and clears it,
    /// so each transition starts exactly one coroutine.
    /// </summary>
    private bool actionFlag;

    /// <summary>
    /// Armed in Tackle just before the charge and cleared as Stan begins. OnCollisionEnter enters
    /// Stan only while it is set.
    /// </summary>
    private bool canStan;

    public BossState bossState;

    /// <summary>
    /// The state Idle hands over to when it finishes. Tackle reaches Stan through the collision,
    /// and Stan, LaunchMissile and Bombing set this to Missile, Bombing and Tackle before returning
    /// to Idle.
    /// </summary>
    public BossState nextAttack;

    /// <summary>
    /// The point Idle flies back to and Stan pushes toward. Start gives it a fixed value, which the
    /// encounter replaces with the boss's position at that moment.
    /// </summary>
    private Vector3 defaultPos;

    /// <summary>
    /// The tree the boss faces and charges at, and under which Bombing drops its bomb.
    /// </summary>
    public Vector3 pinosTreePos;

    public GameObject bossTackleAreaEffect;

    public Vector3 attackTreePos;

    [SerializeField]
    private int maxDamage;

    /// <summary>
    /// Damage taken during the current stun, reset when Stan ends. Once it reaches maxDamage,
    /// Update clears stanLoop, and Damage begins to respect the cooldown.
    /// </summary>
    private int damageInStan;

    private float stanTime;

    /// <summary>
    /// Keeps Stan's wait loop running. Update clears it when damageInStan reaches maxDamage, and
    /// Stan sets it back afterwards.
    /// </summary>
    private bool stanLoop;

    [SerializeField]
    private float maxStanTime;

    [SerializeField]
    private GameObject tackleDamageArea;

    [SerializeField]
    private GameObject missile;

    [SerializeField]
    private GameObject bomb;

    [SerializeField]
    private GameObject missilePod1;

    [SerializeField]
    private GameObject missilePod2;

    [SerializeField]
    private GameObject bossBody;

    [SerializeField]
    private GameObject weakPoint;

    /// <summary>
    /// True from the tackle's launch until a stun ends. Boss_WeekPoint copies it each physics step.
    /// </summary>
    public bool canIvy;

    /// <summary>
    /// Set when the 3 s encounter delay elapses. FixedUpdate runs no state logic before then.
    /// </summary>
    public bool BattleStart;

    private Vector3 PlayerPos;

    [SerializeField]
    private BGMManager bgmMgr;

    [SerializeField]
    private Animator animator;

    [SerializeField]
    private GameObject goalmovie;

    /// <summary>
    /// Set as soon as the encounter is scheduled, so Update schedules it only once.
    /// </summary>
    private bool BossStart;
    /// <summary>
    /// Lets FixedUpdate start the death sequence only on the first step that IsAlive reports false.
    /// </summary>
    private bool isAlive;
    [SerializeField]
    private GameObject tackleArea;

    [SerializeField]
    private BossWeakPointTarget bossWeakPointTarget;
    

    [SerializeField]
    private GameObject pointImage;

    [SerializeField]
    private ParticleSystem bossEffect;
    [SerializeField]
    private ParticleSystem bossEffectStart;
    [SerializeField]
    private ParticleSystem bossEffectFin;
    private void Awake()
    {
        // Both lookups go by object name, so the scene needs objects named CRIAtom and BGMManager
        // that carry these components.
        soundMgr = GameObject.Find("CRIAtom").GetComponent<SoundManager_01>();
        bgmMgr = GameObject.Find("BGMManager").GetComponent<BGMManager>();
    }

    void Start()
    {
        Constract();
        actionFlag = true;
        canStan = false;
        BattleStart = false;
        BossStart = false;
        isAlive = true;
        stanLoop = true;
        stanTime = 0;
        bossState = BossState.Idle;
        nextAttack = BossState.Tackle;
        // Overwritten with the boss's actual position when the encounter begins.
        defaultPos = new Vector3(0, 24.8f, 384);
        pointImage.SetActive(false);
        tackleDamageArea.SetActive(false);
        bossEffect.gameObject.SetActive(false);
        bossEffectStart.gameObject.SetActive(false);
        bossEffectFin.gameObject.SetActive(false);
        // Cached for TackleDamage.
        pStatus = playerObj.GetComponent<PStatus>();
        canIvy = false;
        bossWeakPointTarget.arrow.gameObject.SetActive(false);
    }

    protected override void Update()
    {
        base.Update();
        
        // Checked every frame, so once enough damage lands the stun ends on the next 0.5 s tick of
        // Stan's loop.
        if(damageInStan >= maxDamage)
        {
            stanLoop = false;
        }

        // Runs once because BossStart is set at once. The nested callbacks fire 3 s, 5.5 s and 6 s
        // after the first frame in which this runs.
        if(!BattleStart && gameObject.activeSelf && !BossStart)
        {
            bgmMgr.BGMFadeOutStart();
            BossStart = true;
            StartCoroutine(DelayCoroutine(3.0f, () =>
            {
                if(BattleStart)return;
                animator.SetTrigger("Encount");
                // This can become false if the object was deactivated during the delay. The state
                // machine then stays idle.
                BattleStart = gameObject.activeSelf;
                defaultPos = transform.position;
                bgmMgr.BGMID = 3;
                bgmMgr.atomBGMSource.cueName = soundMgr.GetCueName(SoundManager_01.SoundType.BGM, bgmMgr.BGMID);
                bgmMgr.atomBGMSource.volume = 1.0f;
                // This cue plays at the player's position, not at the boss.
                atomSource = soundMgr.GetCreatedPfCASource(playerObj.transform.position, 36);
                atomSource.Play();
                StartCoroutine(DelayCoroutine(2.5f, () =>
                {
                    bossEffectStart.gameObject.SetActive(true);
                    bgmMgr.atomBGMSource.Play();
                    // The loop cue is parented to the boss, so it follows the boss. Stan stops and
                    // restarts it, and death stops it.
                    atomLoopSource = soundMgr.GetCreatedPfCASourceWithParent(transform.position + new Vector3(0, 40, -20), gameObject, 37);
                    atomLoopSource.Play();
                    StartCoroutine(DelayCoroutine(0.5f, () =>{
                        bossEffect.gameObject.SetActive(true);
                    }));
                }));
                
                Debug.Log(transform.position);
            }));
        }
        Debug.Log("Boss : " + canIvy);
    }

    protected override void FixedUpdate()
    {
        // 基盤クラスのFixedUpdateを使用
        base.FixedUpdate();
        // isAlive makes this branch run once. It stops both sound sources and hands over to Die,
        // and the state machine is skipped from then on.
        if(!IsAlive() && isAlive)
        {
            isAlive = false;
            atomSource.Stop();
            atomLoopSource.Stop();
            StartCoroutine(Die());
            return;
        }

        if(! BattleStart)return;

        // sAction is reselected on every step, but only a raised actionFlag starts it. A coroutine
        // already running keeps going after bossState changes.
        ChangeActionByState();
        if (actionFlag)
        {
            StartCoroutine(sAction());
            actionFlag = false;
        }
    }

    private IEnumerator Die()
    {
        // After a 0.5 s delay, three explosions with sounds fire at the same offset from the boss,
        // 1 s apart. The goal movie object is then shown and the boss destroyed.
        animator.SetTrigger("Lose");
        bossEffect.gameObject.SetActive(false);
        bossEffectStart.gameObject.SetActive(false);
        bossEffectFin.gameObject.SetActive(false);
        yield return new WaitForSeconds(0.5f);
        HardStopMove();
        Instantiate(explosionEffect, transform.position + new Vector3(0,35,15), Quaternion.identity);
        atomSource = soundMgr.GetCreatedPfCASourceWithParent(transform.position + new Vector3(0,40,-20), gameObject, 50);
        atomSource.Play();
        yield return new WaitForSeconds(1.0f);
        Instantiate(explosionEffect, transform.position + new Vector3(0,35,15), Quaternion.identity);
        atomSource = soundMgr.GetCreatedPfCASourceWithParent(transform.position + new Vector3(0,40,-20), gameObject, 50);
        atomSource.Play();
        yield return new WaitForSeconds(1.0f);
        Instantiate(explosionEffect, transform.position + new Vector3(0,35,15), Quaternion.identity);
        atomSource = soundMgr.GetCreatedPfCASourceWithParent(transform.position + new Vector3(0,40,-20), gameObject, 50);
        atomSource.Play();
        goalmovie.SetActive(true);
        Destroy(gameObject);
        yield return new WaitForSeconds(2.0f);
    }

    private void ChangeActionByState()
    {
        switch (bossState)
        {
            case BossState.Idle :
                sAction = Idle;
                break;
            case BossState.Stan :
                sAction = Stan;
                break;
            case BossState.Tackle :
                sAction = Tackle;
                break;
            case BossState.Missile :
                sAction = LaunchMissile;
                break;
            case BossState.Bombing :
                sAction = Bombing;
                break;
        }
    }

    /// <summary>
    /// Only records the state. The matching coroutine starts on the next FixedUpdate once
    /// BattleStart is set.
    /// </summary>
    private void ChangeState(BossState state)
    {
        bossState = state;
        actionFlag = true;
    }

    private IEnumerator Idle()
    {
        Debug.Log("Idle");
        while (true)
        {
            // Moves toward defaultPos along a direction scaled to length 5, re-aimed every 0.02 s
            // of real time, until the boss is within 0.5 units of it.
            Vector3 vec = defaultPos - transform.position;
            vec.Normalize();
            ContinueMoveByVec(vec  * 5.0f);

            if ((defaultPos - transform.position).magnitude <= 0.5f)
            {
                HardStopMove();
                break;
            }
            yield return new WaitForSecondsRealtime(0.02f);
        }

        // A pause in scaled time before the next attack.
        yield return new WaitForSeconds(2.0f);
        ChangeState(nextAttack);
    }

    private IEnumerator Tackle()
    {
        Debug.Log("Tackle");
        animator.SetTrigger("Tackle");
        // Clears the flag Stan sets when a stun ends.
        animator.SetBool("StanFin",false);
        LookTree();
        yield return new WaitForSeconds(1.0f);
        MoveSomeSecondsByVec(Vector3.up, 1.5f);
        yield return new WaitForSeconds(1.0f);
        MoveSomeSecondsByVec(-transform.forward, 1.0f);
        yield return new WaitForSeconds(1.5f);
        bossTackleAreaEffect.SetActive(true);
        // Aims at the tree's x and z, with the height fixed at -20.
        this.attackTreePos = pinosTreePos;this.attackTreePos.y = -20;
        Vector3 vec = this.attackTreePos - transform.position;
        vec.Normalize();
        LookTree();
        atomSource = soundMgr.GetCreatedPfCASourceWithParent(transform.position + new Vector3(0,40,-20), gameObject, 38);
        atomSource.Play();
        // From here on, a collision with a BossTree object switches to Stan. The 3 s wait is the
        // wind-up before the 300-unit impulse.
        canStan = true;
        yield return new WaitForSeconds(3.0f);
        canIvy = true;
        // Tackle never calls ChangeState. The state moves on only when OnCollisionEnter sees the
        // tree.
        rb.AddForce(vec * 300, ForceMode.Impulse);
    }

    private IEnumerator Stan()
    {
        bossEffect.gameObject.SetActive(false);
        // Cleared first, so tree contacts during the stun do not restart Stan.
        canStan = false;
        atomLoopSource.Stop();
        atomSource = soundMgr.GetCreatedPfCASourceWithParent(transform.position + new Vector3(0,40,-20), gameObject, 41);
        atomSource.Play();
        Debug.Log("Stan");
        HardStopMove();
        rb.velocity = Vector3.zero;
        // Kinematic stops forces from moving the body while the weak point is exposed.
        rb.isKinematic = true;
        bossWeakPointTarget.arrow.gameObject.SetActive(true);
        pointImage.SetActive(true);
        yield return new WaitForSeconds(0.2f);
        bossEffectFin.gameObject.SetActive(true);
        bossTackleAreaEffect.SetActive(false);
        tackleDamageArea.SetActive(false);
        atomSource = soundMgr.GetCreatedPfCASourceWithParent(transform.position + new Vector3(0,40,-20), gameObject, 29);
        atomSource.Play();
        // Ticks in 0.5 s steps. With maxStanTime 5 the stun lasts ten ticks, about 5 s, unless
        // stanLoop is cleared earlier.
        while(stanLoop)
        {
            yield return new WaitForSeconds(0.5f);
            stanTime += 0.5f;
            if(stanTime >= maxStanTime)
            {
                break;
            }
        }
        // The counters are reset before the hp check, so the next stun starts from zero.
        stanTime =0;
        damageInStan =0;
        stanLoop = true;
        rb.isKinematic = false;
        Vector3 vec = defaultPos - transform.position;
        vec.Normalize();
        rb.AddForce(vec * 100, ForceMode.Impulse);
        // When hp is spent, the death branch in FixedUpdate takes over and the restart below is
        // skipped.
        if(hp <= 0) yield break;
        bossEffectStart.gameObject.SetActive(true);
        yield return new WaitForSeconds(0.2f);
        bossEffect.gameObject.SetActive(true);
        animator.SetBool("StanFin",true);
        atomLoopSource.Play();
        atomSource = soundMgr.GetCreatedPfCASourceWithParent(transform.position + new Vector3(0,40,-20), gameObject, 64);
        atomSource.Play();
        bossWeakPointTarget.arrow.gameObject.SetActive(false);
        pointImage.SetActive(false);
        canIvy = false;
        HardStopMove();
        nextAttack = BossState.Missile;
        ChangeState(BossState.Idle);

    }

    private IEnumerator LaunchMissile()
    {
        Debug.Log("Missile");
        animator.SetTrigger("Missile");
        LookTree();
        yield return new WaitForSeconds(1.0f);
        // Fires six missiles 0.5 s apart, alternating between pods. Even i uses missilePod1 and
        // odd i uses missilePod2, three each.
        for(int i = 0; i < 6; i++)
        {
            GameObject obj;
            if(i % 2 == 0)
                obj = Instantiate(missile, missilePod1.transform.position, Quaternion.identity);
            else
                obj = Instantiate(missile, missilePod2.transform.position, Quaternion.identity);
            // Each missile is aimed 1.5 units above the player's origin, from its pod's position
            // at the moment it is spawned.
            Vector3 vec = playerObj.transform.position + new Vector3(0, 1.5f, 0) - obj.transform.position;
            obj.transform.rotation = Quaternion.LookRotation(vec, Vector3.up);
            obj.GetComponent<Rigidbody>().AddForce(obj.transform.forward * 75, ForceMode.Impulse);
            // Missiles that hit nothing are removed after 5 s.
            Destroy(obj, 5);
            yield return new WaitForSeconds(0.5f);
        }
        yield return new WaitForSeconds(2.0f);
        nextAttack = BossState.Bombing;
        ChangeState(BossState.Idle);
    }

    private IEnumerator Bombing()
    {
        Debug.Log("Bombing");
        animator.SetTrigger("Bombing");
        LookTree();
        yield return new WaitForSeconds(2.0f);
        rb.AddForce(Vector3.up * 100, ForceMode.Impulse);
        yield return new WaitForSeconds(1.5f);
        // Cancels the upward impulse before a timed climb.
        HardStopMove();
        MoveSomeSecondsByVec(Vector3.up, 1.0f);
        yield return new WaitForSeconds(1.0f);
        Vector3 bombingPos = pinosTreePos;
        Vector3 vec = bombingPos - transform.position;
        // Zeroing y keeps the 2 s flight level. The 60 speed applies only to this move and is then
        // set to 20.
        vec.y = 0;
        moveSpeed = 60.0f;
        MoveSomeSecondsByVec(vec, 2.0f);
        yield return new WaitForSeconds(2.0f);
        moveSpeed = 20.0f;
        // The bomb spawns at the tree's x and z, 100 units up.
        bombingPos.y = 100;
        Instantiate(bomb, bombingPos, Quaternion.identity);
        yield return new WaitForSeconds(3.0f);
        nextAttack = BossState.Tackle;
        ChangeState(BossState.Idle);
    }


    private void LookTree()
    {
        // Uses a fixed height of 20, so only the tree's x and z decide the facing.
        Vector3 pos = new Vector3(pinosTreePos.x, 20, pinosTreePos.z);
        LookAt(pos, rotSpeed);
    }

    // 被ダメ処理
    public override void Damage(int power)
    {
        // Returns only when the cooldown is running and damageInStan has reached maxDamage. Below
        // the cap, hits land even during the cooldown: with maxDamage 10 and damageInStan 4, a hit
        // counts.
        if (damageCoolTime > 0.0f && damageInStan >= maxDamage) return;

        atomSource = soundMgr.GetCreatedPfCASource(playerObj.transform.position, 63);
        atomSource.Play();
        // The amount comes from the player's PStatus._attackPower, not from power, so WeekPoint
        // passing 0 still deals damage.
        hp -= playerObj.GetComponent<PStatus>()._attackPower;
        damageInStan += playerObj.GetComponent<PStatus>()._attackPower;

        // Restarts the cooldown, which the guard above consults.
        damageCoolTime = defaultDamageCoolTime;
    }

    public void TackleDamage()
    {
        // Deals a fixed 2 damage to the cached player status when Boss_TackleDamage reports a hit.
        pStatus.Damage(2);
    }
    public void WeekPoint()
    {
        Debug.Log("Damage");
        Damage(0);
    }

    public void CollisionBody()
    {
        Debug.Log("Body");
        // Plays the hit cue at the player's position.
        atomSource = soundMgr.GetCreatedPfCASource(playerObj.transform.position, (int)SoundManager_01.SEType.SE_ATTACKED);
        atomSource.Play();
    }

    public void PlayWingSound()
    {
        atomSource = soundMgr.GetCreatedPfCASource(playerObj.transform.position, 39);
        atomSource.Play();
    }

    protected override void OnCollisionEnter(Collision collision)
    {
        if(collision.gameObject.CompareTag("BossTree"))
        {
            // Tree contacts outside a tackle are ignored. During one, the damage area is switched
            // on and the boss is stunned.
            if(canStan)
            {
                tackleDamageArea.SetActive(true);
                ChangeState(BossState.Stan);
            }
        }
    }

    private void ChangeChildLayers(GameObject obj, int layerNum)
    {
        // GetComponentInChildren<Transform> finds obj's own transform first, so the loop walks
        // obj's direct children only.
        Transform parent = obj.GetComponentInChildren<Transform>();
        if(parent.childCount == 0) return;
        // weakPoint and the boss object get the layer too, whatever obj is passed.
        weakPoint.layer = layerNum;
        this.gameObject.layer = layerNum;
        Debug.Log(weakPoint.name + " : " + weakPoint.layer);
        Debug.Log(this.gameObject.name + " : " + this.gameObject.layer);
        foreach(Transform ch in parent)
        {
            GameObject g = ch.gameObject;
            g.layer = layerNum;
            Debug.Log(g.name + " : " + g.layer);
        }
    }

    private void OnTriggerEnter(Collider other)
    {
    }

    private void InstanceTackleArea()
    {
        // Placed 55.6 units above the tree and turned toward the boss. Its x rotation is then
        // zeroed, so it turns only about the vertical axis.
        Vector3 pos = new Vector3(pinosTreePos.x, pinosTreePos.y + 55.6f,pinosTreePos.z);
        GameObject g = Instantiate(tackleArea, pos, Quaternion.identity);
        g.transform.LookAt(transform);
        Vector3 rot = g.transform.eulerAngles;rot.x = 0;g.transform.eulerAngles = rot;
    }
}
