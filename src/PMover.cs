/*
 * Handles ground movement, jumping, ledge climbing, cloud push-up and knockback on the Rigidbody
 * it shares with the grapple mover. Update reads jump input and feeds the walking animation value.
 * FixedUpdate runs climbing, the post-climb forward push and cloud push-up before checking
 * canMove, then walks only while no grapple runs. Flags come from PState, and the jump count and
 * speeds come from PStatus, which the grapple component also changes.
 */
using System;
using System.Collections;
using UnityEngine;

public class PMover : MonoBehaviour
{
    //ピノス基礎の動きに関すること

    [SerializeField]
    [Header("崖のぼり、ノックバック強さ設定")]
    private float upForce;
    [SerializeField]
    private float flontForce;
    [SerializeField]
    private float upKnockBackForce;
    [SerializeField]
    private float backKnockBackForce;
    [SerializeField]
    private float knockBackPower;


    private PState pState;
    private PStatus pStatus;
    private Animator animator;
    private Rigidbody rb;
    private Vector3 nowPos;

    public float cloudHeight;
    private bool isDuringClimbingForward;
    /// <summary>
    /// Written by Move and sent to the "walking" animator float in Update.
    /// </summary>
    public float pinosWalkSpeed;

    private SoundManager_01 soundMgr;
    private CriWare.CriAtomSource atomSource;
    private CriWare.CriAtomSource atomLoopSource;

    private void Awake()
    {
        soundMgr = GameObject.Find("CRIAtom").GetComponent<SoundManager_01>();
    }

    private void Start()
    {
        pState = GetComponent<PState>();
        pStatus = GetComponent<PStatus>();
        animator = GetComponent<Animator>();
        rb = GetComponent<Rigidbody>();
        isDuringClimbingForward = false;  
        cloudHeight = 0.0f;
    }


    private void Update()
    {
        nowPos = transform.position;

        // The reset runs first, so a jump pressed on the landing frame gets a full count.
        ResetJumpCount();
        Jump();
        if (!pState.isDuringGrapple)
        {
            Animation("walking",pinosWalkSpeed);
        }
        
    }



    private void FixedUpdate()
    {
        nowPos = transform.position;

        // These three run even while canMove is false, because they come before the early return.
        if (pState.canClimbing)
        {
            Climbing();
        }
        if(isDuringClimbingForward)
        {
            ClimbingForward();
        }
        if (pState.isDuringCloudReturn)
        {
            CloudReturn();
        }
        if(!pState.canMove)
        {
            StopMove();
            return;
        }

        if(!pState.isDuringGrapple)
        {
            Move(pStatus._walkSpeed);
        }
    }



    //雲の深さにめり込んでいると、押し戻される(おかしくなるので対策)
    private void CloudReturn()
    {
        // Upward force is added only below 20 units/s; PState clears the flag once y is back at 0
        // or above.
        if (rb.velocity.magnitude >= 20f)
        {
            return;
        }
        rb.AddForce(Vector3.up * 100f);
    }
    //強化状態に応じた移動演算
    private void Move(float moveSpeed)
    {
        Vector3 input = new Vector3(Input.GetAxis("Horizontal"), 0f, Input.GetAxis("Vertical"));

        // Both axes add along the current facing, so input sets only speed while moveDir turns the
        // body; input (1,0,1) gives 2 × forward, clamped to 1.
        Vector3 targetPos = transform.forward * Mathf.Abs(input.z) + transform.forward * Mathf.Abs(input.x);
        targetPos = Vector3.ClampMagnitude(targetPos, 1.0f) * moveSpeed;
        targetPos -= rb.velocity;
        // Each horizontal part of the change is held to ±moveSpeed and y is zeroed, leaving
        // gravity and jumps alone.
        targetPos = new Vector3(Mathf.Clamp(targetPos.x, -moveSpeed, moveSpeed), 0f, Mathf.Clamp(targetPos.z, -moveSpeed, moveSpeed));
        pinosWalkSpeed = targetPos.magnitude;
        Vector3 moveDir = Quaternion.AngleAxis(Camera.main.transform.eulerAngles.y, Vector3.up) * input.normalized;
        // Inside FixedUpdate Time.deltaTime is the fixed step, so this is 600 degrees per second,
        // or 12 per step at 0.02 s.
        float speed = 600f * Time.deltaTime;
        Quaternion lookRotation = transform.rotation;

        rb.AddForce(rb.mass * targetPos / Time.fixedDeltaTime, ForceMode.Force);

        // Facing turns only with clear stick input so small drift does not turn it, at most speed
        // degrees a step.
        if (moveDir.magnitude > 0.5f)
        {
            lookRotation = Quaternion.LookRotation(moveDir, Vector3.up);
        }

        transform.rotation = Quaternion.RotateTowards(transform.rotation, lookRotation, speed);

        
    }

    //アニメーションイベントで呼び出し
    private void PlayFootSound()
    {
        // Called from an animation event; silent while airborne.
        if (!pState.isGrounded)
        {
            return;
        }
        atomSource = soundMgr.GetCreatedPfCASource(nowPos, 4);
        atomSource.Play();
    }

    private void Jump()
    {

        if (Input.GetKeyDown(KeyCode.Space))
        {
            if(pStatus._jumpTimes < pStatus.maxJumpTimes)
            {
                // The downward part is dropped, the velocity is scaled to length 4, then 4 is
                // added upward. For example, (6,-3,8) becomes (2.4,0,3.2) and then (2.4,4,3.2);
                // from rest the result is just 4 up.
                Vector3 jumpVel = rb.velocity;
                jumpVel.y = Mathf.Max(rb.velocity.y, 0);
                jumpVel = jumpVel.normalized * 4.0f;
                rb.velocity = jumpVel;
                rb.AddForce(new Vector3(0f, 4f, 0f), ForceMode.VelocityChange);
                // Landing (ResetJumpCount) and a grapple start reset this count.
                ++pStatus._jumpTimes;

                atomSource = soundMgr.GetCreatedPfCASource(nowPos, 5);
                atomSource.Play();
            }
            
        }
    }
    /// <summary>移動のキャンセル</summary>
    public void StopMove()
    {
        rb.velocity = Vector3.zero;
    }

    private void ResetJumpCount()
    {
        // isLanding holds only on the first grounded frame.
        if (pState.isLanding)
        {
            pStatus._jumpTimes = 0;
        }
    }
    /// <summary>通常時のノックバック</summary>
    public void KnockBack(Collision collision)
    {
        // The horizontal direction gets backKnockBackForce and y gets upKnockBackForce, and
        // normalizing keeps only their ratio: back 3 and up 4 give 0.6 out and 0.8 up, times
        // knockBackPower.
        Vector3 knockBackDir = nowPos - collision.transform.position;
        knockBackDir.y = 0;
        knockBackDir = knockBackDir.normalized * backKnockBackForce;
        knockBackDir.y = 1 * upKnockBackForce;
        knockBackDir = knockBackDir.normalized;

        rb.velocity = Vector3.zero;
        rb.AddForce(knockBackDir * knockBackPower, ForceMode.VelocityChange);
    }
    /// <summary>ボスのノックバック</summary>
    public void BossKnockBack(Collision collision,float power)
    {
        // Flat push; if both positions share x and z, the direction is zero and only the velocity
        // reset applies.
        Vector3 knockBackDir = nowPos - collision.transform.position;
        knockBackDir.y = 0;
        knockBackDir.Normalize();
        rb.velocity = Vector3.zero;
        rb.AddForce(knockBackDir * power, ForceMode.VelocityChange);
    }
    /// <summary>
    /// 壁のぼりの演算
    /// </summary>
    private void Climbing()
    {
        // No new climb starts while the 0.4 s roll is running.
        if (animator.GetBool("ForwardRoling"))
        {
            return;
        }

        RaycastHit frontHit;
        RaycastHit upFrontHit;
        float upFrontDist = 3.0f;
        Vector3 rayStart = nowPos + Vector3.up * 0.1f;

        // A wall must lie within 6 units ahead of the feet while a 1 unit ray 3 units higher finds
        // nothing, so only ledges lower than about 3 units qualify; enemies ahead are excluded.
        if (!Physics.Raycast(new Ray(rayStart, transform.forward), out frontHit, 6.0f))
        {
            return;
        }
        if (Physics.Raycast(new Ray(rayStart + Vector3.up * upFrontDist, transform.forward), out upFrontHit, 1.0f))
        {
            return;
        }
        if (frontHit.collider.CompareTag("Enemy"))
        {
            return;
        } 

        Animation("ForwardRoling", true);

        StartCoroutine(DelayCoroutine(0.4f,() =>
        {
            Animation("ForwardRoling", false);
        }));
        rb.velocity = Vector3.zero;



        // Velocity is cleared, then upForce in local up lifts over the ledge; ClimbingForward
        // pushes forward with flontForce every step for the next 1.5 s.
        rb.AddRelativeForce(new Vector3(0.0f, upForce, 0.0f), ForceMode.VelocityChange);

        isDuringClimbingForward = true;

        StartCoroutine(DelayCoroutine(1.5f, ()=>
        {
            isDuringClimbingForward = false;
        }));
    }

    private void ClimbingForward()
    {
        rb.AddRelativeForce(new Vector3(0.0f, 0.0f, flontForce), ForceMode.Force);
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

    private IEnumerator DelayCoroutine(float delayTime, Action action)
    {
        yield return new WaitForSeconds(delayTime);
        action?.Invoke();
    }
}
