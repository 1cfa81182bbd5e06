/*
 * Drives the player's grapple ("ivy") travel. Each frame a sphere cast along the camera view tints
 * the reticle. In the physics step, a held left mouse button on a valid hit anchors a head object
 * there, spawns rope segments and pulls the body toward the anchor. Update lays the rope along a
 * cubic Bezier curve, and FixedUpdate sets velocity, facing and wind sound from how far the player
 * has flown. Flags on PState and speeds and timers on PStatus are shared with the other player
 * components, and every ended grapple restarts the PStatus cooldown.
 */
using Cinemachine;
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class PIvyMover : MonoBehaviour
{
    //ツタ移動に関すること

    [SerializeField, Tooltip("Ray の最大距離")]
    private float grappleDist;
    /// <summary>
    /// A grapple ends once the anchor is this close or closer.
    /// </summary>
    [SerializeField]
    private float grappleEndDist;

    /// <summary>
    /// Travel from the grapple start after which CalcStraightPos begins counting distance toward
    /// the speed curve.
    /// </summary>
    [SerializeField, Tooltip("加速を始める距離")]
    private float acceleratingDist;
    /// <summary>
    /// Number of rope segments and Bezier steps; it fixes the length of ivyPrefabs once in Start.
    /// </summary>
    [SerializeField]
    private int ivyDivision;
    /// <summary>
    /// Anchor marker; while grappling it is parented to the hit object so grapplePoint follows a
    /// moving target.
    /// </summary>
    [SerializeField]
    private GameObject ivyHead;
    [SerializeField]
    private GameObject ivyHeadPrefab;
    [SerializeField]
    private Transform ivyRoot;
    [SerializeField]
    private GameObject ropePrefab;
    [SerializeField]
    private ParticleSystem acceralationParticle;
    [SerializeField]
    private ParticleSystem moreAcceralationParticle;

    [SerializeField]
    public CinemachineFreeLook freeLookCam;


    [SerializeField]
    private Text target;

    [SerializeField]
    private Boss_Enemy bossEnemy;

    private PState pState;
    private PStatus pStatus;
    private Animator animator;
    private Rigidbody rb;
    private float grappleStartDist;
    private Vector3 nowPos;
    private Vector3 grapplePoint;

    private Ray myRay;
    private RaycastHit hit;



    /// <summary>
    /// Casts that hit this object neither light the reticle nor start a grapple.
    /// </summary>
    public GameObject nowColObj;

    /// <summary>
    /// Rope segments of the current grapple: filled in GrappleSetUp, destroyed in EndGrapple.
    /// </summary>
    private GameObject[] ivyPrefabs;

    /// <summary>
    /// Enemy or shield grappled to; ResetLastEnemy clears its contactIvy flag and then this field.
    /// </summary>
    public GameObject lastEnemy;

    /// <summary>
    /// Camera yaw captured at grapple start, restored as the body rotation in EndGrapple.
    /// </summary>
    private Quaternion playerRot;

    private bool zoomInFOV;
    private bool zoomOutFOV;
    /// <summary>
    /// Lets zoomOutFOV be set only once per grapple instead of every physics step.
    /// </summary>
    private bool alreadyOut;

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
        // Allocated once, so a later change to ivyDivision does not resize it.
        ivyPrefabs = new GameObject[ivyDivision];
        lastEnemy = null;
    }



    private void Update()
    {
        nowPos = transform.position;

        SetReticle();

        // The rope is rebuilt every frame from the latest nowPos and grapplePoint.
        if(pState.isDuringGrapple)
        {
            CalcStraightIvyAngle();
        }
        
        // Unity's null check also catches a destroyed head, so a fresh one is created under the
        // player.
        if(ivyHead == null)
        {
            ivyHead = Instantiate(ivyHeadPrefab, transform.position, Quaternion.identity,gameObject.transform);
        }
        
    }

    private void FixedUpdate()
    {
        nowPos = transform.position;

        // Another component clears canMove to cancel movement; this ends a running grapple (only
        // then is canAttack set) and sets the flag back, so the cancel lasts one physics step.
        if(!pState.canMove)
        {
            StopIvyMove();
            if(pState.canAttack)
            {
                EndGrapple();
                ResetLastEnemy();
            }
            pState.canMove = true;
            return;
        }

        Grapple();
    }

    //エイム
    private void SetReticle()
    {
        // Same ray, radius and range as GrappleSetUp, so a red reticle means a click would hit
        // something.
        myRay = new Ray(freeLookCam.transform.position, Camera.main.transform.forward);

        if (Physics.SphereCast(myRay, 1.0f, out hit, grappleDist)&& hit.transform.gameObject != nowColObj)
        {
            // Boss parts count as targets only while bossEnemy.canIvy holds; otherwise the dim
            // colour of a miss is shown.
            if(hit.transform.gameObject.CompareTag("BossBody") || hit.transform.gameObject.CompareTag("Boss") || hit.transform.gameObject.CompareTag("WeakPoint"))
            {
                if(!bossEnemy.canIvy)
                {
                    target.color = new Color(0.6f, 0.35f, 0.35f);
                    return;
                }
            }

            target.color = Color.red;
            
        }
        else
        {
            target.color = new Color(0.6f, 0.35f, 0.35f);
        }
    }
    /// <summary>ツタ移動のキャンセル</summary>
    public void StopIvyMove()
    {
        rb.velocity = Vector3.zero;
    }


    private void Grapple()
    {
        // PStatus.FixedUpdate counts this down; EndGrapple restarts it.
        if(pStatus._grapplingCoolTime > 0.0f)
        {
            return;
        }

        // May start a grapple; the checks below then run in the same step.
        GrappleSetUp();
        if(!pState.isDuringGrapple)
        {
            return;
        }

        if(!alreadyOut)
        {
            zoomOutFOV = true;
            alreadyOut = true;
        }
        // Reread from the head each step, since the head moves with the object it is parented to.
        grapplePoint = ivyHead.transform.position;

        CalcStraightPos();
        Animation("idling",false);

        // GetKey is polled in FixedUpdate, so holding Space ends the grapple on the first step
        // that reads it.
        if(Input.GetKey(KeyCode.Space) || pState.isCollisionOther ||Vector3.Distance(grapplePoint,nowPos) <= grappleEndDist)
        {
            zoomInFOV = true;
            zoomOutFOV = false;
            alreadyOut = false;
            
            pState.isCollisionOther = false;
            EndGrapple();
            // EndGrapple has just restored playerRot, so this 10 unit velocity change points
            // backward from the camera yaw captured at grapple start.
            rb.AddRelativeForce(Vector3.back * 10f, ForceMode.VelocityChange);
            // Opens a 0.4 s window in which PMover.Climbing may start a ledge climb.
            pState.canClimbing = true;
            ivyHead.transform.parent = this.gameObject.transform;
            ivyHead.SetActive(false);
            StartCoroutine(DelayCoroutine(0.4f,() =>
            {
                pState.canClimbing = false;
            }));
            ResetLastEnemy();
            
        }
    }

    private void GrappleSetUp()
    {
        myRay = new Ray(freeLookCam.transform.position, Camera.main.transform.forward);

        // Needs the button held, a hit in range and no running grapple; these are checked again on
        // every step the button stays held.
        if (Input.GetMouseButton(0) && Physics.SphereCast(myRay, 1.0f, out hit, grappleDist) && !pState.isDuringGrapple)
        {
            if(hit.transform.gameObject == nowColObj)
            {
                return;
            }

            // Enemies and shields are flagged on contact; the flag is cleared by ResetLastEnemy
            // when the grapple ends.
            if(hit.transform.gameObject.CompareTag("Enemy"))
            {
                lastEnemy = hit.transform.gameObject;
                hit.transform.gameObject.GetComponent<Enemy>().contactIvy = true;
            }
            else if (hit.transform.gameObject.CompareTag("Sheild"))
            {
                lastEnemy = hit.transform.gameObject;
                hit.transform.gameObject.GetComponent<ShieldScript>().contactIvy = true;
            }

            // A boss part that cannot be grappled leaves setup here with no grapple started.
            if (hit.transform.gameObject.CompareTag("BossBody") || hit.transform.gameObject.CompareTag("Boss") || hit.transform.gameObject.CompareTag("WeakPoint"))
            {
                if(!bossEnemy.canIvy)
                {
                    return;
                }
            }

            Debug.Log(hit.transform.gameObject.name);


            // Starting a grapple refunds all jumps.
            pStatus._jumpTimes = 0;
            pState.isDuringGrapple = true;
            pState.canAttack = true;

            ivyHead.SetActive(true);
            ivyHead.transform.parent = hit.transform;
            ivyHead.transform.position = hit.point;
            grapplePoint = hit.point;
            // The starting distance anchors the acceleration curve in CalcStraightPos.
            grappleStartDist = Vector3.Distance(grapplePoint, nowPos);
            acceralationParticle.Play();
            playerRot = Quaternion.AngleAxis(Camera.main.transform.eulerAngles.y, Vector3.up);
            // The first child is hidden while flying; EndGrapple shows it again.
            transform.GetChild(0).gameObject.SetActive(false);

            // atomSource is overwritten, so only the second one-shot stays referenced; the loop
            // source follows the player and is stopped in EndGrapple.
            atomSource = soundMgr.GetCreatedPfCASource(nowPos, 60);
            atomSource.Play();
            atomSource = soundMgr.GetCreatedPfCASource(nowPos, 7);
            atomSource.Play();
            atomLoopSource = soundMgr.GetCreatedPfCASourceWithParent(nowPos, gameObject, 8);
            atomLoopSource.Play();
            // Fades the "Fly" AISAC in; PState fades it out after landing.
            pState.bgmMgr.ChangeAisac("Fly", 0.0f, 1.0f);

            Animation("walking", 0.0f);

            // Segments spawn at the player and are placed on the curve right after.
            for(int i = 0; i < ivyDivision; i++)
            {
                ivyPrefabs[i] = Instantiate(ropePrefab, nowPos, Quaternion.identity);
            }
            CalcStraightIvyAngle();
        }

    }

    //ベジェ曲線演算
    private void CalcStraightIvyAngle()
    {
        // Control points: p0 at the rope root, p1 a quarter of the distance above the player along
        // its up axis, p2 a quarter of the way back from the anchor, and p3 at the anchor. The
        // rope therefore leaves the player upward and runs straight into the target.
        float distance = Vector3.Distance(nowPos, grapplePoint);

        Vector3 p0 = ivyRoot.position;
        Vector3 p1 = nowPos + transform.up * distance / 4.0f;
        Vector3 p2 = grapplePoint + (nowPos - grapplePoint) / 4.0f;
        Vector3 p3 = grapplePoint;

        for(int i = 0; i < ivyDivision; i++)
        {
            // Segment i spans t = i/n to (i+1)/n; with n = 10, segment 3 covers 0.3 to 0.4, and
            // the last one ends exactly at the anchor.
            float t1 = (1.0f / ivyDivision) * i;
            float t2 = t1 + (1.0f / ivyDivision);

            // Cubic Bezier B(t) = (1-t)^3 p0 + 3t(1-t)^2 p1 + 3t^2(1-t) p2 + t^3 p3, evaluated at
            // both ends of the segment.
            Vector3 point1 = Mathf.Pow(1.0f -t1,3.0f) * p0 + 3.0f * t1 * Mathf.Pow(1.0f - t1, 2.0f) * p1 + 3.0f * t1 * t1 * (1.0f - t1) * p2 + Mathf.Pow(t1, 3.0f) * p3;
            Vector3 point2 = Mathf.Pow(1.0f - t2, 3.0f) * p0 + 3.0f * t2 * Mathf.Pow(1.0f - t2, 2.0f) * p1 + 3.0f * t2 * t2 * (1.0f - t2) * p2 + Mathf.Pow(t2, 3.0f) * p3;
            ivyPrefabs[i].transform.position = point1;
            ivyPrefabs[i].transform.forward = point2 - point1;
            // Forward is aimed along the segment, then a 90 degree turn about local x lays the
            // local y axis along it, which is the axis stretched below.
            ivyPrefabs[i].transform.Rotate(90.0f, 0.0f, 0.0f);

            // Y scale is half the segment length; a 3 unit segment gets 1.5.
            ivyPrefabs[i].transform.localScale = new Vector3(1.0f, (point2 - point1).magnitude / 2, 1.0f);
        }

    }


    //移動演算
    private void CalcStraightPos()
    {
        float distance = Vector3.Distance(grapplePoint, nowPos);
        // Distance is measured from a point acceleratingDist into the flight. With a start
        // distance of 100 and acceleratingDist 20, that point is 80 units from the anchor, so
        // being 30 units away gives distance 50.
        float startableDist = -acceleratingDist + grappleStartDist;
        distance = startableDist - distance;
        // Speed multiplier clamped to 1..3: distance is how far past the acceleration start point
        // the player has travelled. Example: 40 units past gives (40*0.05)^2*0.25 = 1.0, and 80
        // units past gives (80*0.05)^2*0.25 = 4, clamped to 3.
        float speedRate = (float)Math.Max(1.0, Math.Min(3.0, Math.Pow(Math.Max(distance, 0.0) * 0.05, 2.0) * 0.25));
        // Maps speedRate 1..3 onto wind volume 0..1; for example, a speedRate of 2 gives 0.5.
        float windVol = Mathf.InverseLerp(1.0f, 3.0f, speedRate);
        atomLoopSource.SetAisacControl("WindNoise", windVol);
        // Swaps to the stronger particles once speedRate reaches 1.5, about 49 units past the
        // acceleration point; EndGrapple stops both.
        if (moreAcceralationParticle.isPlaying == false)
        {
            if(speedRate >= 1.5)
            {
                acceralationParticle.Stop();
                moreAcceralationParticle.Play();
            }
        }
        Vector3 targetPos = grapplePoint - nowPos;
        // Target velocity is the direction to the anchor, shortened inside 1 unit, times grapple
        // speed and speedRate; subtracting the current velocity leaves the change still needed.
        targetPos = Vector3.ClampMagnitude(targetPos, 1.0f) * (pStatus._grapplingSpeed * speedRate);
        targetPos -= rb.velocity;

        // positionCorrection turns local up onto forward, so after the look rotation the body's up
        // axis points at the anchor.
        Quaternion positionCorrection = Quaternion.FromToRotation(Vector3.up, Vector3.forward);
        Vector3 lookDir = (grapplePoint - nowPos).normalized;
        transform.rotation = Quaternion.LookRotation(lookDir, Vector3.up) * positionCorrection;
        acceralationParticle.transform.rotation = Quaternion.LookRotation(lookDir, Vector3.up);
        moreAcceralationParticle.transform.rotation = Quaternion.LookRotation(lookDir, Vector3.up);
        // Mass times the needed change over one fixed step reaches the target velocity within that
        // step.
        rb.AddForce(rb.mass * targetPos / Time.fixedDeltaTime, ForceMode.Force);
    }
    private void EndGrapple()
    {
        transform.rotation = playerRot;
        pState.isDuringGrapple = false;
        pState.canAttack = false;
        pState.isCollisionOther = false;

        transform.GetChild(0).gameObject.SetActive(true);

        // Destroyed entries stay in the array until the next GrappleSetUp refills it.
        foreach (var item in ivyPrefabs)
        {
            Destroy(item);
        }
        Animation("idling",true);
        acceralationParticle.Stop();
        moreAcceralationParticle.Stop();

        atomSource = soundMgr.GetCreatedPfCASource(nowPos, 6);
        atomSource.Play();
        atomLoopSource.Stop();

        // The cooldown restarts every time a grapple ends, including a running one ended by canMove.
        pStatus._grapplingCoolTime = pStatus.grapplingCoolTime;
    }

    private void ResetLastEnemy()
    {
        // A destroyed lastEnemy compares equal to null and is skipped.
        if(lastEnemy != null)
        {
            // The tag test and first GetComponent run outside the try; the finally nulls
            // lastEnemy, so the shield block after it does nothing.
            if(lastEnemy.CompareTag("Enemy") && lastEnemy.GetComponent<Enemy>().contactIvy)
            {
                try
                {
                    lastEnemy.GetComponent<Enemy>().contactIvy = false;
                }
                catch (NullReferenceException e)
                {
                    Debug.Log(e);
                }
                catch (MissingFieldException e)
                {
                    Debug.Log(e);
                }
                finally { lastEnemy = null; }
            }

            try
            {
                if (lastEnemy != null && lastEnemy.CompareTag("Sheild"))
                {
                    if (lastEnemy.GetComponent<ShieldScript>().contactIvy)
                    {
                        lastEnemy.GetComponent<ShieldScript>().contactIvy = false;
                        // A shield clears both its own flag and the flag of its _enemy.
                        lastEnemy.GetComponent<ShieldScript>()._enemy.contactIvy = false;
                    }
                }

            }
            catch (NullReferenceException e)
            {
                Debug.Log(e);
            }
            catch (MissingFieldException e)
            {
                Debug.Log(e);
            }
            finally { lastEnemy = null; }
        }
    }


    /// <summary>
    /// Overloads choose a trigger, bool or float animator parameter.
    /// </summary>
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

    /// <summary>
    /// WaitForSeconds uses scaled time, so a slowed or paused game delays the action.
    /// </summary>
    private IEnumerator DelayCoroutine(float delayTime, Action action)
    {
        yield return new WaitForSeconds(delayTime);
        action?.Invoke();
    }
}
