/*
 * Base enemy that keeps HP, a damage cooldown and a physics-driven movement and rotation state.
 * Helper methods only set targets and flags (movePower, rotate, isMove, isRelativeMove, isRotate),
 * and FixedUpdate applies them to the Rigidbody each physics step. A subclass must call Constract
 * before the first Update, because Update redraws the HP bar that Constract locates. Contact with
 * the player whose PState.canAttack is set lowers hp by the player's PStatus.attackPower, at most
 * once per cooldown.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class Enemy : MonoBehaviour,IDamage
{
    [SerializeField] protected int hp;
    [SerializeField] protected int maxhp;
    [SerializeField] public int attackPower;
    [SerializeField] protected float moveSpeed;
    [SerializeField] protected float defaultDamageCoolTime;
    /// <summary>
    /// Counts down in FixedUpdate while at or above zero, so it settles slightly below zero;
    /// HPDecrease applies damage only once it is at or below zero, then reloads it from
    /// defaultDamageCoolTime.
    /// </summary>
    [SerializeField] protected float damageCoolTime;

    /// <summary>
    /// Target velocity, already clamped and scaled by CalcMoveVec; read as world space when isMove
    /// is set and as local space when isRelativeMove is set.
    /// </summary>
    protected Vector3 movePower;
    protected Quaternion rotate;
    protected float rotationSpeed;
    protected float distanceOfPlayer;

    protected bool isMove;
    protected bool isRelativeMove;
    protected bool isRotate;

    public bool contactIvy;

    protected GameObject playerObj;
    protected GameObject enemyObj;

    protected PStatus pStatus;

    protected Rigidbody rb;

    protected GameObject HPUI;
    protected Slider hpSlider;

    [Header("敵の状態")]
    [SerializeField] public EnemyState enemyState;
    public enum EnemyState
    {
        Stay,
        Move,
        Attack,
        AttackAffter,
        AttackBefore,
        Defence
    }


    //Žæ“¾ƒƒ\ƒbƒh‚È‚Ç‚ðˆê‚×‚É‚Ü‚Æ‚ß‚é
    protected void Constract()
    {
        // Refills hp to maxhp on every call, and fills in the player, Rigidbody and HP bar
        // references that Update and FixedUpdate dereference.
        hp = maxhp;

        playerObj = GameObject.FindGameObjectWithTag("Player");
        enemyObj = gameObject;

        rb = gameObject.GetComponent<Rigidbody>();

        contactIvy = false;

        SetUI();
    }

    protected virtual void Update() 
    {
        UpdateUI();
    }

    protected virtual void FixedUpdate()
    {
        if (isMove)
        {
            // The force is the gap to the target velocity divided by the step time, so
            // ForceMode.Force changes velocity by that gap divided by mass in one step. With mass
            // 1 and target (−3,0,0), a body at rest reaches (−3,0,0) in a single step.
            rb.AddForce((movePower - rb.velocity) / Time.fixedDeltaTime, ForceMode.Force);
        }
        if (isRelativeMove)
        {
            // Same correction in local axes: velocity is converted to local space and the force is
            // applied relative to the body, so the target turns with the enemy.
            rb.AddRelativeForce(( movePower - transform.InverseTransformDirection(rb.velocity)) / Time.fixedDeltaTime, ForceMode.Force);
        }
        if (isRotate)
        {
            // rotationSpeed is the largest turn in degrees per physics step, so a speed of 1.0
            // needs 180 steps for a half turn.
            transform.rotation = Quaternion.RotateTowards(transform.rotation, rotate, rotationSpeed);
        }
        if(damageCoolTime >= 0.0f)
        {
            damageCoolTime -= Time.fixedDeltaTime;
        }

        GetDistanceOfPlayer();
    }

    protected virtual void OnCollisionEnter(Collision collision)
    {
        // Both conditions are needed: touching the player alone does no damage unless the player's
        // PState.canAttack is set.
        if (collision.gameObject == playerObj && playerObj.GetComponent<PState>().canAttack)
        {
            HPDecrease();
        }
    }


    /// <summary>
    /// UI‚ÌˆÊ’u‚ÆÅ‘åHP
    /// </summary>
    protected void SetUI() 
    {
        // The enemy's first child must hold the HP UI, and that child's first child must carry the
        // Slider.
        HPUI = enemyObj.transform.GetChild(0).gameObject;
        hpSlider = HPUI.transform.GetChild(0).gameObject.GetComponent<Slider>();
        hpSlider.maxValue = maxhp;
        UpdateUI();
    }

    /// <summary>
    /// UI‚ÉŒü‚«‚ÆHPŒ»ÝŠ„‡‚ðˆ—
    /// </summary>
    protected void UpdateUI()
    {
        // Copying the camera's rotation keeps the bar facing the camera whatever way the enemy
        // turns.
        HPUI.transform.rotation = Camera.main.transform.rotation;

        hpSlider.value = hp;
    }

    protected void ContinueMoveByVec(Vector3 vec)
    {
        HardStopMove();

        isMove = true;

        CalcMoveVec(vec);
    }



    protected void ContinueRelativeMoveByVec(Vector3 vec)
    {
        HardStopMove();

        isRelativeMove = true;

        CalcMoveVec(vec);
    }

    protected void MoveSomeSecondsByVec(Vector3 vec , float moveSeconds)
    {
        // While any world-space move is running, including one from ContinueMoveByVec, a timed
        // move request is ignored rather than restarted.
        if (isMove) return;

        HardStopMove();

        isMove = true;

        CalcMoveVec(vec);

        MoveCoroutine(moveSeconds);
        
    }

    protected void RelativeMoveSomeSecondsByVec( Vector3 vec , float moveSeconds)
    {
        if (isRelativeMove) return;

        HardStopMove();

        isRelativeMove = true;

        CalcMoveVec(vec);

        MoveCoroutine(moveSeconds);
    }


    private void CalcMoveVec(Vector3 vec)
    {
        // Input longer than 1 is cut to length 1 and shorter input is kept: (3,0,4) becomes
        // (0.6,0,0.8) times moveSpeed, while (0.5,0,0) stays at half speed.
        movePower = Vector3.ClampMagnitude(vec, 1.0f) * moveSpeed;
    }

    
   
    private void MoveCoroutine(float time)
    {
        // The timer is not cancelled by later move calls, so when it fires it stops whatever move
        // is running at that moment.
        StartCoroutine(DelayCoroutine(time, () =>
        {
            isMove = false;
            HardStopMove();
        }));
    }

    
    /// <param name="pos">Žw’è‚·‚éÀ•W</param>
    /// <param name="speed">‰ñ“]‘¬“x</param>
    protected void LookAt(Vector3 pos, float speed)
    {
        isRotate = true;
        rotationSpeed = speed;

        rotate = Quaternion.LookRotation(pos- this.transform.position, Vector3.up);
    }
    

    /// <summary>
    /// p“x‚Å‰ñ“]‚³‚¹‚éB
    /// </summary>
    /// <param name="euler">Euler‚Æ‚¢‚¤‘¼‚È‚¢(x,y,z)‚Ì'ÀW'‚Å–Ú“I‚Ì‰ñ“]’l‚ð“n‚·</param>
    /// <param name="speed">‰ñ“]‚·‚é‘¬“x</param>
    protected void RotateByEuler(Vector3 euler, float speed)
    {
        isRotate = true;
        rotationSpeed = speed;

        rotate = Quaternion.Euler(euler);
    }

    protected void RotateByAddEuler(Vector3 euler, float speed)
    {
        isRotate = true;
        rotationSpeed = speed;

        // Multiplying on the left turns by euler about world axes, starting from the rotation at
        // call time. With (0,90,0), the target is the current facing turned 90° about world up,
        // and it stays fixed while the turn runs.
        rotate = Quaternion.Euler(euler) * transform.rotation;
    }

    protected void StopRotate()
    {
        isRotate = false;
    }

    protected void HardStopMove()
    {
        movePower = Vector3.zero;
        // Zeroing velocity stops the body at once instead of letting the next force correction
        // slow it down.
        rb.velocity = Vector3.zero;

        isMove = false;
        isRelativeMove = false;
    }


    protected bool IsAlive()
    {
        // hp of exactly 0 counts as dead.
        if(hp > 0)
        {
            return true;
        }
        else
        {
            return false;
        }
    }

    protected void HPDecrease()
    {
        if (damageCoolTime > 0.0f) return;

        // Damage taken comes from the player's PStatus, not from any value carried by the
        // collision.
        hp -= playerObj.GetComponent<PStatus>().attackPower;

        damageCoolTime = defaultDamageCoolTime;
    }


    public virtual void Damage(int power)
    {
    }



    protected IEnumerator DelayCoroutine(float delayTime , System.Action action)
    {        
        yield return new WaitForSeconds(delayTime);
              
        if(action != null)
        {
            action();
        }
    }


    protected float GetDistanceOfPlayer()
    {
        // FixedUpdate refreshes this every physics step, so distanceOfPlayer is at most one step
        // old.
        distanceOfPlayer = Vector3.Distance(this.transform.position, playerObj.transform.position);
        return distanceOfPlayer;
    }

    public void SwitchState(EnemyState state)
    {
        enemyState = state;
    }

}
