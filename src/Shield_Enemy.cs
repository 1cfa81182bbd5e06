/*
 * Drives a shielded enemy through a state machine built on the Enemy base class. Each Update first
 * acts on the current enemyState in MovingByState, then ChangeState picks a new one from player
 * distance and contactIvy. ChangeState does this only while every attack and defence flag is
 * false. Defence sets those flags, and they are cleared one by one in AttackBefore, Attack,
 * AttackAffter and FalseEndAttack. FixedUpdate handles the looping sound, damage cooldown, death,
 * UI, turning toward the player and eye lighting. Collisions hurt either this enemy or the player,
 * depending on the player's PState.canAttack.
 */
using System;
using CriWare;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class Shield_Enemy : Enemy
{
    [SerializeField, Header("この敵が攻撃するプレイヤーとの距離")]
    float attackDistance;

    [SerializeField, Header("この敵が回転するプレイヤーとの距離")]
    float rotationDistance;

    [SerializeField, Header("敵の攻撃間隔")]
    float defAttackTime;
    float attackTime;

    [SerializeField, Header("死んだときの爆発エフェクト")]
    GameObject explosionEffect;

    [SerializeField, Header("この敵の回転(旋回)速度")]
    float rotSpeed;

    bool canAttack; //攻撃判定
    /// <summary>
    /// Defence sets this flag together with canAttack, afterAttack and endAttack; ChangeState only
    /// changes state while all four and isDefence are false.
    /// </summary>
    bool isAttack;
    bool afterAttack;
    bool endAttack;
    bool isDefence; //防御態勢に入っているか
    /// <summary>
    /// Guards Moving so that only one strafe cycle runs at a time.
    /// </summary>
    bool canMove; //移動判定
    public bool canCounter;
    /// <summary>
    /// Set when the player hits this enemy while able to attack; in the Defence state it triggers
    /// NextToDefence.
    /// </summary>
    public bool colEnemy; //ミニオンに当たったか

    //サウンド関連
    CriAtomSource atomSource; //一回のSE
    CriAtomSource atomLoopSource; //ループ再生用
    [SerializeField] SoundManager_01 soundMgr;

    //アニメーション関連
    Animator anim;

    //目関連
    [SerializeField] EnemyEye eyeLight_R;
    [SerializeField] EnemyEye eyeLight_L;

    [SerializeField] ParticleSystem eyeLightEffect_R;
    [SerializeField] ParticleSystem eyeLightEffect_L;
    /// <summary>
    /// Set by OnEyeLight; once true, ChangeEyeMat keeps the eye emission on at any distance, since
    /// nothing in this class resets it.
    /// </summary>
    bool onEyeLIght;

    [SerializeField, ColorUsage(true, true)]
    Color befAttack;

    [SerializeField, ColorUsage(true, true)]
    Color inAttack;

    MeshRenderer meshRenderer;

    void Awake()
    {
        // Replaces any serialized soundMgr with the one on the scene object named CRIAtom, so that
        // object must exist.
        soundMgr = GameObject.Find("CRIAtom").GetComponent<SoundManager_01>();
    }

    // Start is called before the first frame update
    void Start()
    {
        //コンストラクタよんで敵の設定をしています。
        Constract();

        attackTime = defAttackTime;

        // With every flag false, the first ChangeState call can choose Move, Defence or Stay.
        canAttack = false;
        isAttack = false;
        afterAttack = false;
        endAttack = false;
        isDefence = false;
        canMove = false;
        colEnemy = false;
        canCounter = false;

        // playerObj must already be assigned when Start runs.
        pStatus = playerObj.GetComponent<PStatus>();

        anim = GetComponent<Animator>();

        meshRenderer = GetComponent<MeshRenderer>();
    }

    // Update is called once per frame
    protected override void Update()
    {
        base.Update();

        //敵の状態を変化させる場所
        MovingByState();
        // MovingByState acts on the state left by the previous frame before ChangeState picks the
        // next, so a new state takes effect one frame later.
        ChangeState();

        Debug.Log(enemyState);
        Debug.Log(endAttack);
    }

    protected override void FixedUpdate()
    {
        base.FixedUpdate();

        // The looping source is created on the first fixed step, and again whenever it is null; it
        // is parented to this object so it follows the enemy.
        if (atomLoopSource == null)
        {
            Vector3 soundOffPos = transform.position;
            atomLoopSource = soundMgr.GetCreatedPfCASourceWithParent(soundOffPos, gameObject, 22);
            atomLoopSource.Play();
        }

        // Counts down in fixed steps; Damage ignores hits while it is above zero.
        if (damageCoolTime >= 0)
        {
            damageCoolTime -= Time.fixedDeltaTime;
        }

        // On death the effect and sound are spawned first, and return skips UI and rotation for
        // the rest of this step.
        if (IsAlive() == false)
        {
            InstanceExplosionEffect();
            Destroy(gameObject);
            return;
        }

        UpdateUI();

        if (Vector3.Distance(playerObj.transform.position, transform.position) <= rotationDistance)
        {
            LookAtRotation();
        }

        ChangeEyeMat();

    }

    protected override void OnCollisionEnter(Collision col)
    {
        // If the player can attack, the player's touch hurts this enemy and sets colEnemy;
        // otherwise the player takes attackPower damage.
        if (col.gameObject == playerObj && playerObj.GetComponent<PState>().canAttack == true)
        {
            HPDecrease();
            colEnemy = true;
        }
        else if (col.gameObject == playerObj)
        {
            pStatus.Damage(attackPower);
        }
    }

    public override void Damage(int power)
    {
        // Example: with defaultDamageCoolTime 0.5, a second hit within half a second of the first
        // is ignored.
        if (damageCoolTime > 0)
        {
            return;
        }

        hp -= power;
        damageCoolTime = defaultDamageCoolTime;
    }

    void MovingByState()
    {
        switch (enemyState)
        {
            //--------------------------------------------------------
            case EnemyState.Stay:
                eyeLight_R.eyeRend.material.color = befAttack;
                eyeLight_L.eyeRend.material.color = befAttack;
                anim.SetBool("attack", false);
                break;

            //--------------------------------------------------------
            case EnemyState.Move:
                meshRenderer.material.color = Color.white;
                eyeLight_R.OnEyeMatEmission();
                eyeLight_L.OnEyeMatEmission();
                anim.SetBool("move",true);
                Moving();
                break;

            //--------------------------------------------------------
            case EnemyState.Defence:
                // Defence sets all four attack flags, which keeps ChangeState out of every branch
                // until they are cleared in later states.
                if (isDefence)
                {
                    Defence();
                }

                // A player hit while defending sends the enemy straight to AttackBefore.
                if (colEnemy)
                {
                    NextToDefence();
                }

                break;
            //--------------------------------------------------------

            case EnemyState.AttackBefore:
                isDefence = false; //一応いれておく
                if(anim.GetBool("attack") == false)
                {
                    anim.SetBool("attack", true);
                }
                // Clears the first of the flags that Defence set.
                if (canAttack)
                {
                    canAttack = false;
                }

                break;
            //--------------------------------------------------------

            case EnemyState.Attack:
                // isAttack is true only once per attack cycle, so the yellow tint and IsCounter
                // run on the first frame of Attack only.
                if (isAttack == false)
                {
                    break;
                }
                else if (isAttack)
                {
                    meshRenderer.material.color = Color.yellow;
                    IsCounter();
                    isAttack = false;
                }

                break;
            //--------------------------------------------------------
            case EnemyState.AttackAffter: //攻撃後の硬直時間

                meshRenderer.material.color = Color.white;
                afterAttack = false;

                // While endAttack is still set, the enemy stays in AttackAffter; after
                // FalseEndAttack clears it, the next frame returns to Stay.
                if (endAttack == false)
                {
                    enemyState = EnemyState.Stay;
                    anim.SetBool("attack", false);
                    Debug.Log("for stay");
                }

                break;
                //--------------------------------------------------------
        }
    }

    /// <summary>
    /// Arms every attack flag at once: canAttack is cleared in AttackBefore, isAttack in Attack,
    /// afterAttack in AttackAffter, and endAttack in FalseEndAttack.
    /// </summary>
    void Defence()
    {
        canAttack = true;
        isAttack = true;
        afterAttack = true;
        endAttack = true;
    }

    /// <summary>
    /// Leaves defence for the attack wind-up; clearing colEnemy keeps the same hit from triggering
    /// this again.
    /// </summary>
    void NextToDefence()
    {
        isDefence = false;
        colEnemy = false;
        anim.SetBool("attack" ,true);
        anim.SetBool("defence", false);
        enemyState = EnemyState.AttackBefore;
        Debug.Log("for attack");
    }

    void IsCounter()
    {
        Debug.Log("counter!");
    }

    void Moving()
    {
        //並んで向かってくる感じにしました(Y軸回転させて、forwardを進行方向としているのでそれに合わせて変えています)

        if (canMove == false)
        {
            // Set before scheduling, so later frames spent in Move do not start overlapping
            // cycles.
            canMove = true;

            // Random.Range with int arguments excludes the upper bound, giving 2 to 5 seconds
            // each.
            int sec1 = UnityEngine.Random.Range(2, 6);
            int sec2 = UnityEngine.Random.Range(2, 6);

            ResetMove(); //最初に止める

            RelativeMoveSomeSecondsByVec(new Vector3(1f, 0f, 0f), sec1);

            ResetMove();

            // Example: sec1 3 and sec2 4 start the reverse move at 3.5 s and clear canMove at 3.5
            // + 4.5 = 8 s, which allows the next cycle.
            StartCoroutine(DelayCoroutine(sec1 + 0.5f, () =>
            {
                ResetMove();

                RelativeMoveSomeSecondsByVec(new Vector3(-1f, 0f, 0f), sec2);

                ResetMove();

                StartCoroutine(DelayCoroutine(sec2 + 0.5f, () =>
                {

                    canMove = false;

                }));
            }));

        }
    }

    void ResetMove()
    {
        // Leaving Move cancels the guard, so a fresh cycle can start when the enemy next enters
        // Move.
        if (enemyState != EnemyState.Move)
        {
            canMove = false;
        }
    }

    void ChangeState()
    {
        // At exactly rotationDistance this branch wins over Stay, because it is tested first with
        // <=.
        if(distanceOfPlayer <= rotationDistance && isDefence == false && canAttack == false
            && isAttack == false && afterAttack == false && contactIvy == false
            && endAttack == false)
        {
            enemyState = EnemyState.Move;
        }
        else if(contactIvy == true && isDefence == false && canAttack == false && isAttack == false &&
            afterAttack == false & endAttack == false)
        {
            // Defence is entered only from Move or Stay, so ivy contact during the attack states
            // is ignored.
            if(enemyState == EnemyState.Move || enemyState == EnemyState.Stay)
            {
                isDefence = true;
                anim.SetBool("defence" ,true);
                enemyState = EnemyState.Defence;
            }
        }
        else if(distanceOfPlayer >= rotationDistance && contactIvy == false && isDefence == false && canAttack == false && isAttack == false
            && afterAttack == false && contactIvy == false
            && endAttack == false)
        {
            enemyState = EnemyState.Stay;
        }
    }

    void ChangeEyeMat()
    {
        // Out of range the emission turns off, unless onEyeLIght is set.
        if (distanceOfPlayer >= rotationDistance && onEyeLIght == false)
        {
            eyeLight_R.OffEyeMatEmission();
            eyeLight_L.OffEyeMatEmission();
        }
        else
        {
            eyeLight_R.OnEyeMatEmission();
            eyeLight_L.OnEyeMatEmission();

            // endAttack stays true from Defence until FalseEndAttack, so the inAttack colour spans
            // the whole attack sequence.
            if (endAttack == true)
            {
                eyeLight_R.eyeRend.material.color = inAttack;
                eyeLight_L.eyeRend.material.color = inAttack;
            }
            else
            {
                eyeLight_R.eyeRend.material.color = befAttack;
                eyeLight_L.eyeRend.material.color = befAttack;
            }
        }
    }

    void LookAtRotation()
    {
        Vector3 PlayerOffpoint = new Vector3(0, 0.5f, 0);//プレイヤーのy座標を調整
        // Aims from half the object's height below its pivot toward a point 0.5 above the player's
        // position.
        Vector3 _SelfPos = new Vector3(transform.position.x, transform.position.y - transform.localScale.y / 2, transform.position.z);
        //自分のscaleYを基準に考えてのy座標の求め方
        Quaternion _Rot = Quaternion.LookRotation(playerObj.transform.position + PlayerOffpoint - _SelfPos, Vector3.up);
        //プレイヤーの方向を向く

        float _Speed = rotSpeed * Time.deltaTime;
        // Called from FixedUpdate, where Time.deltaTime equals the fixed step; with rotSpeed 90
        // and a 0.02 s step, the turn is capped at 1.8 degrees per step.
        _Rot = Quaternion.RotateTowards(transform.rotation, _Rot, _Speed);
        transform.rotation = _Rot;
    }

    void InstanceExplosionEffect()
    {
        Vector3 effectPos = transform.position;
        Instantiate(explosionEffect, effectPos, Quaternion.identity);
        // The one-shot source is placed at the enemy's position rather than parented, because the
        // object is destroyed right after.
        atomSource = soundMgr.GetCreatedPfCASource(effectPos, 19);
        atomSource.Play();
    }

    void ChangeBool(bool b)
    {
        b = !b;
    }

    void SetAnimBoolForFalse(string bName)
    {
        anim.SetBool(bName, false);
        Debug.Log(bName + " : false");
    }
    void SetAnimBoolForTrue(string bName)
    {
        anim.SetBool(bName, true);
    }

    /// <summary>
    /// Clears the given field in place through ref.
    /// </summary>
    void BoolForFalse(ref bool b)
    {
        b = false;
    }

    void FalseCanCounter() //カウンター不可
    {
        BoolForFalse(ref canCounter);
    }

    void FalseEndAttack() //アタック終
    {
        endAttack = false;
    }

   void OnEyeLight()
    {
        onEyeLIght = true;
    }

    void OnEyeLightEffect()
    {
        eyeLightEffect_R.Play();
        eyeLightEffect_L.Play();

    }
    void OffEyeLightEffect()
    {
        eyeLightEffect_R.Stop();
        eyeLightEffect_L.Stop();
    }

    /// <summary>
    /// ChangeEyeMat reassigns the eye colour every fixed step while the eyes are lit, so this
    /// colour holds only until then unless endAttack matches it.
    /// </summary>
    void MatColor1()
    {
        eyeLight_R.eyeRend.material.color = inAttack;
        eyeLight_L.eyeRend.material.color = inAttack;
    }
    void MatColor2()
    {
        eyeLight_R.eyeRend.material.color = befAttack;
        eyeLight_L.eyeRend.material.color = befAttack;
    }
}
