/*
 * Drives a Rigidbody player character from keyboard and mouse input: walking, multi-jumps, a
 * power-up toggle, a straight grapple that pulls toward a surface hit along the camera's view, and
 * a rope swing. Update handles input-driven state each frame: jumping, power-up, the ground check,
 * reshaping the rope segments and the camera field of view. FixedUpdate ticks the cooldowns,
 * drains the sun gauge while powered up, and applies grapple, swing, climb or walk movement.
 * Grapple and swing share the cast results in myRay, hit and nowPos; setup methods raise the
 * isDuring flags and spawn rope segments, per-frame methods bend them along a Bezier curve, and
 * end methods destroy them. Enemy and Cloud collisions lead to knockback, damage, combo rewards or
 * a respawn timed through delayed coroutines.
 */
using System.Collections;
using System.Collections.Generic;
using System;
using UnityEngine;
using Cinemachine;
using UnityEngine.UI;
using TMPro;
using CriWare;


public class Pinos : MonoBehaviour {
    [SerializeField]
    [Header("移動方法")]
    bool canGrapple;
    [SerializeField]
    bool canSwing;
    [SerializeField]
    [Header("ピノス基礎能力")]
    public float life;
    [SerializeField]
    public float maxLife; 
    [SerializeField]
    int maxJumpTimes;
    /// <summary>
    /// Jumps used since the last reset. Jump only fires while this is below maxJumpTimes, and
    /// landing in CheckGround, GrappleSetUp and SwingSetUp reset it to 0.
    /// </summary>
    int nowJumpTimes;
    [SerializeField]
    public int attackPower;
    [SerializeField]
    float walkSpeed;
    [SerializeField]
    float grapplingCoolTime;
    /// <summary>
    /// Inspector value of grapplingCoolTime, captured in Start. FixedUpdate counts
    /// grapplingCoolTime down and EndGrapple reloads it from this value.
    /// </summary>
    float defaultgrapplingCoolTime;
    [SerializeField]
    float grapplingSpeed;
    [SerializeField]
    [Tooltip("Ray の最大距離")]
    float grappleDistance;
    [SerializeField]
    [Tooltip("加速を始める距離")]
    float acceleratingDist;
    [SerializeField]
    float defaultDamageCoolTime;
    /// <summary>
    /// Invulnerability countdown. Damage only applies while it is at or below 0 and then reloads it
    /// from defaultDamageCoolTime; FixedUpdate decrements it.
    /// </summary>
    float damageCoolTime;

    [SerializeField]
    [Header("ピノス特殊能力")]
    int enhancedAttackPower;
    [SerializeField]
    float enhancedWalkSpeed;
    [SerializeField]
    float enhancedGrapplingSpeed;
    [SerializeField]
    GameObject powerUpParticle;
    [SerializeField]
    GameObject enhancedAttackRange;
    CriAtomSource atomSource;
    CriAtomSource atomLoopSource;
    /// <summary>
    /// Base attack power, walk speed and grapple speed are saved in Start so that PowerUp and
    /// MultiStrike can restore them after enhanced or combo values overwrite the live fields.
    /// </summary>
    int defaultAttackPower;
    /// <summary>
    /// Enemy hits taken while grappling since the last landing. Update shows it in multiStrikeUI
    /// every frame, and it is passed to MultiStrike to choose the reward.
    /// </summary>
    public int multiStrikeCount;
    float defaultWalkSpeed;
    float defaultGrapplingSpeed;
    [SerializeField]
    TextMeshProUGUI multiStrikeUI;
    [SerializeField]
    [Header("光合成ゲージ関連")]
    // 日なたの力を表すスプライト
    Slider Gage;
    // 光合成ゲージの最大値
    [SerializeField]
    float maxGage;
    // 現在の光合成ゲージの量
    float nowSunPower;
	[SerializeField]
    [Tooltip("一秒間で下がる量")]
    // 光をためた際のゲージの減少速度
    float gageDownRate;


    [SerializeField]
    [Header("崖のぼり")]
    float upForce;
    [SerializeField]
    float flontForce;

    /// <summary>
    /// Player height recorded on touching a Cloud-tagged object. FixedUpdate holds all movement
    /// while the player stays within 20 units above it.
    /// </summary>
    float cloudHeight;

    [SerializeField]
    [Header ("ノックバック")]
    // ノックバック時に加算する値
    float KnockBackPower;
    [SerializeField]
    float upKnockBackForce;
    [SerializeField]
    float backKnockBackForce;

    [SerializeField]
    [Header("カメラ、プレハブ設定")]
    CinemachineVirtualCamera vCam1;
    [SerializeField]
    CinemachineFreeLook freeLookCam;
    [SerializeField]
    GameObject ropePrefab;
    [SerializeField]
    ParticleSystem acceralationParticle;
    [SerializeField]
    ParticleSystem moreAcceralationParticle;
    [SerializeField]
    Transform ivyRoot;
    [SerializeField]
    GameObject ivyHead;
    [SerializeField]
    float grappleEndDistance; 
    [SerializeField]
    Text target;
    [SerializeField]
    [Header("デバッグ用")]
    GameObject testBallPrefab;
    [SerializeField]
    int ivyDivision; //ベジエ曲線で蔦を作る時の始点、終点以外の点の数
    /// <summary>
    /// Distance to the anchor at the moment the grapple started. CalcStraightPos compares it with
    /// the current distance to ramp up the pull speed.
    /// </summary>
    float grappleStartDist;
    [SerializeField]
    SoundManager_01 soundMgr;
    float objSpeed;
    float footstepTimeCount;
    /// <summary>
    /// Swing velocity, zeroed in SwingSetUp, integrated by CalcSwingPos and added straight to the
    /// position in Swing. Jump, KnockBack and CalcStraightPos declare locals of the same name that
    /// shadow it.
    /// </summary>
    Vector3 velocity = Vector3.zero;
    GameObject instantRope;
    GameObject pivot;
    /// <summary>
    /// Rope segment instances, ivyDivision of each: ivyPrefabs serves the swing and ivyPrefabs2 the
    /// grapple. The setup methods fill them, the Calc...IvyAngle methods place them, and EndSwing
    /// and EndGrapple destroy them.
    /// </summary>
    GameObject[] ivyPrefabs;
    GameObject[] ivyPrefabs2;
    /// <summary>
    /// Object currently in contact, set on every OnCollisionStay and cleared on exit. GrappleSetUp
    /// refuses it as an anchor, and SetReticle does not show it as a target.
    /// </summary>
    GameObject isColObj;
    /// <summary>
    /// Camera yaw captured when a grapple starts; EndGrapple restores it so the player stops being
    /// tilted along the rope.
    /// </summary>
    Quaternion playerRot;
    Rigidbody rb;
    Animator animator;
    Ray myRay;
    public bool isDuringGrapple;
    bool isDuringSwing;
    bool canClimbing;
    bool isDuringHipDrop;
    public bool isAttackable;
    bool isPowerUp;
    bool isAttackEnemy;
    bool isCollisionEnemy;
    bool isCollisionOther;
    public bool isGrounded;
    bool isDuringCloudReturn;
    RaycastHit hit;
    protected HPGage hpGage;
    Vector3 wireActionPoint;
    Vector3 grapplePoint;
    /// <summary>
    /// Holds the same Transform as startPoint. OnTriggerEnter moves that Transform's position, so
    /// the startPoint object itself travels to each reached checkpoint.
    /// </summary>
    Transform respornPoint;
    Vector3 nowPos;
    [SerializeField]
    Fade canvas;
    [SerializeField]
    float startFadeTime;
    [SerializeField]
    Transform startPoint;
    [SerializeField]
    float defFOV;
    [SerializeField]
    float grapplingFOV;
    [SerializeField]
    float FOVZoomInSpeed;
    [SerializeField]
    float FOVZoomOutSpeed;
    /// <summary>
    /// Flags read by ChangeFOV: zoomOutFOV widens the view toward grapplingFOV, and zoomInFOV
    /// narrows it back to defFOV. alreadyOut makes Grapple request the widening only once per
    /// grapple.
    /// </summary>
    bool zoomInFOV;
    bool zoomOutFOV;
    bool alreadyOut;

    /// <summary>
    /// Respawns through three nested delayed callbacks. After startFadeTime it sets fadeOut. After
    /// fadeSpeed + 0.1 more seconds it clears velocity, teleports to respornPoint, refills life and
    /// the HP gauge and resets the fade events. After 0.1 seconds more it sets fadeIn. Every step
    /// is a coroutine on this component, so deactivating the object stops the sequence.
    /// </summary>
    void Resporn(){
        // 画面を暗くする
        canvas.fadePanel.SetActive(true);
        Debug.Log("1");
        StartCoroutine(DelayCoroutine(startFadeTime, () => {
            // 画面を明るくする
            canvas.fadeOut = true;
            Debug.Log("2");
            StartCoroutine(DelayCoroutine(canvas.fadeSpeed+0.1f, () => {
                // 画面を暗くする
                canvas.fadeOut = false;
                // 移動力をリセットする
                rb.velocity = Vector3.zero;
                // プレイヤーの座標を指定座標へ移動させる
                this.transform.position = respornPoint.position;
                // プレイヤーの体力を戻す
                life = maxLife;
                hpGage.GaugeReduction(-maxLife, 1f);
                // イベントをすべて削除する
                canvas.ResetEvent();
                Debug.Log("3");
                StartCoroutine(DelayCoroutine(0.1f, () => {
                    Debug.Log("4");
                    // 画面を明るくする
                    canvas.fadeIn = true;
                    Debug.Log("5");
                }));
            }));
        }));
    }
    /// <summary>
    /// Moves the free-look lens field of view between defFOV and grapplingFOV at the zoom speeds
    /// scaled by Time.deltaTime. The limits are checked before the step, so one frame can pass a
    /// limit before the next frame snaps it back. If a grapple is still running when the view
    /// reaches grapplingFOV, it switches straight to zooming in. Example: zooming out at 100 per
    /// second with 0.02 s frames adds 2 degrees per frame.
    /// </summary>
    void ChangeFOV(){
        float fieldView;
        fieldView = freeLookCam.m_Lens.FieldOfView;
        if(fieldView <= defFOV) {
            zoomInFOV = false;
            freeLookCam.m_Lens.FieldOfView = defFOV;
        }
        if(fieldView >= grapplingFOV){
            zoomOutFOV = false;
            freeLookCam.m_Lens.FieldOfView = grapplingFOV;
            if(isDuringGrapple){
                zoomInFOV = true;
            }
        }
        if(zoomInFOV)	{
            freeLookCam.m_Lens.FieldOfView -= FOVZoomInSpeed * Time.deltaTime;
        }
        if(zoomOutFOV){
            freeLookCam.m_Lens.FieldOfView += FOVZoomOutSpeed * Time.deltaTime;
        }
    }
    /// <summary>
    /// Only strictly positive life counts as alive; exactly 0 means dead.
    /// </summary>
    bool IsAlive() {
        // 体力があるかどうか
        if(life > 0)
		{
            return true;
        }else{
            return false;
        }
    }


    /// <summary>
    /// Runs before Start. It looks up the object named CRIAtom and takes its sound manager,
    /// replacing any inspector value, and sets the lens to defFOV.
    /// </summary>
    void Awake() {
        soundMgr = GameObject.Find("CRIAtom").GetComponent<SoundManager_01>();
        freeLookCam.m_Lens.FieldOfView = defFOV;
	}
	/// <summary>
	/// Captures the inspector values as defaults before any power-up can change them, sizes both
	/// rope arrays to ivyDivision, and links the HPGage found in the scene to this player.
	/// </summary>
	void Start () {
        nowJumpTimes = 0;
        multiStrikeCount = 0;
        this.damageCoolTime = this.defaultDamageCoolTime;
        this.defaultAttackPower = this.attackPower;
        this.defaultWalkSpeed = walkSpeed;
        this.defaultGrapplingSpeed = this.grapplingSpeed;
        this.defaultgrapplingCoolTime = this.grapplingCoolTime;
		ivyHead.SetActive(false);
		ivyPrefabs = new GameObject[ivyDivision];
		ivyPrefabs2 = new GameObject[ivyDivision];
		rb = GetComponent<Rigidbody>();
		animator = GetComponent<Animator>();
		isDuringGrapple = false;
		isDuringSwing = false;
		canClimbing = false;
		isDuringHipDrop = false;
		isAttackable = false;
		isPowerUp = false;
		isAttackEnemy = false;
		isCollisionEnemy = false;
		isGrounded = false;
        isDuringCloudReturn = false;
        isCollisionOther = false;
		powerUpParticle.SetActive(false);
		enhancedAttackRange.SetActive(false);

        // ゲージの最大値を設定する
        Gage.maxValue = maxGage;
        // 現在のゲージを最大にする
        nowSunPower = maxGage;
        // プレイヤーの体力を最大にする
        life = maxLife;
        // HPガジをコンポーネントから持ってくる
        hpGage = FindObjectOfType<HPGage>();
        //　プレイヤーの情報をゲジににわたす
        hpGage.SetPlayer(this);
        // リスポーン地点開始地点にする
        respornPoint = startPoint;
    }

	void Update () {

		if (Input.GetKey(KeyCode.D) && Input.GetKey(KeyCode.I))
		{
            hpGage.GaugeReduction(life, 1f);
            life = 0;
            Resporn();
        }

        // 現在位置を代入
        nowPos = this.transform.position;

        multiStrikeUI.text = multiStrikeCount.ToString();

        Gage.value = this.nowSunPower;
        // Jump runs before CheckGround, so a jump pressed on the landing frame still uses the
        // count from before the reset.
        Jump();
        PowerUp();
        CheckGround();
        // The rope shapes are recomputed at frame rate so they follow the player smoothly, while
        // the forces are applied in FixedUpdate.
        if (isDuringSwing)
        {
            CalcSwingIvyAngle();
        }
        if (isDuringGrapple)
        {
            CalcStraightIvyAngle();
        }

		if (!isDuringGrapple)	{
            Animation("walking", objSpeed);
		}
        // Until the first grapple creates the looping wind sound, Update returns here, so
        // ChangeFOV does not run before then.
        if(atomLoopSource == null)	{
            return;
        }
        // The loop is paused while time is frozen (timeScale 0) and resumed once time runs again.
        if (Time.timeScale == 0)
        {
            atomLoopSource.Pause(true);
        }
        else if (atomLoopSource.IsPaused())
        {
            atomLoopSource.Pause(false);
        }
		ChangeFOV();
	}

	/// <summary>
	/// Physics-rate logic. Each counter only decrements while it is non-negative, so it comes to
	/// rest slightly below zero rather than drifting further.
	/// </summary>
	void FixedUpdate()	{

        // 現在位置を代入
        nowPos = this.transform.position;

        // SE再生用のカウント
        footstepTimeCount += Time.fixedDeltaTime;
        // ダメージクールタイムが0以上のとき
        if (damageCoolTime >= 0)
        {
            // クールタイムを減らしていく
            damageCoolTime -= Time.fixedDeltaTime;
        }
        if (grapplingCoolTime >= 0)
        {
            grapplingCoolTime -= Time.fixedDeltaTime;
        }
        // パワーアップしている時
        if (isPowerUp == true)
        {
            // 光合成ゲージを減らしていく
            this.nowSunPower -= this.gageDownRate * Time.fixedDeltaTime;
        }

        SetReticle();
        // After a cloud touch, grapple, swing, climb and walk are all skipped while y stays at or
        // below cloudHeight + 20. Example: a touch at y -5 holds movement until y passes 15, and
        // then the flag clears.
        if(nowPos.y <= cloudHeight + 20 && isDuringCloudReturn){
            return;
        } else{
            isDuringCloudReturn = false;
        }
        // Grapple and swing exclude each other: each only runs while the other is inactive.
        if (canGrapple && !isDuringSwing) {
			Grapple();
		}

        if (canSwing && !isDuringGrapple) {
            Swing();
        }
        if (canClimbing) {
            Climbing();
        }
        // During a grapple, CalcStraightPos supplies the movement force, so walking is skipped.
        if (isDuringGrapple) {
            return;
        }
        Move(walkSpeed);
	}

    /// <summary>
    /// Sphere cast of radius 0.3 downward from one unit above the player, reaching 1 unit. A hit on
    /// a frame when isGrounded was false counts as a landing: it resets jumps and the combo, plays
    /// a sound, and calls MultiStrike(0) to restore attack power unless powered up.
    /// </summary>
    private void CheckGround() {
        Vector3 origine = nowPos + Vector3.up;
        RaycastHit hit;
        Ray ray = new Ray(origine, Vector3.down);
        // groundcheck
        if (Physics.SphereCast(ray, 0.3f, out hit, 1f))
        {
            if (isGrounded == false)
            {
                isGrounded = true;
                nowJumpTimes = 0;
                this.multiStrikeCount = 0;
                atomSource = soundMgr.GetCreatedPfCASource(nowPos, 6);
                atomSource.Play();
                this.MultiStrike(this.multiStrikeCount);

                // パワーアップしている状態でグラップルで着地した瞬間に
                if (this.isPowerUp && this.isDuringGrapple)
                {

                    // Landing from a grapple while powered up enables the enhanced attack range
                    // for 0.5 seconds.
                    this.enhancedAttackRange.SetActive(true);

                    StartCoroutine(DelayCoroutine(0.5f, () =>
                    {
                        this.enhancedAttackRange.SetActive(false);
                    }));

                }
            }
        }
        else if (Physics.SphereCast(ray, 0.3f, out hit, 1f) == false)
        {
            isGrounded = false;
        }
    }
    /// <summary>
    /// The reticle turns red when a radius-1 sphere cast from the free-look camera along the main
    /// camera's forward finds something within grappleDistance other than the touched object, and
    /// turns dim red otherwise. It writes the shared myRay and hit, which GrappleSetUp and
    /// SwingSetUp overwrite later in the same step.
    /// </summary>
    private void SetReticle() {
        // 照準を付けたオブジェクトにアウトライン
        myRay = new Ray(freeLookCam.transform.position, Camera.main.transform.forward);
        if (Physics.SphereCast(myRay, 1f, out hit, grappleDistance) && hit.transform.gameObject != isColObj)
        {
            target.color = Color.red;
        }
        else
        {
            target.color = new Color(0.6f, 0.35f, 0.35f);
        }
    }

	/// <summary>
	/// Only enabled for 0.4 s after a grapple ends. Vaults a ledge when three things hold:
	/// something lies within 6 units ahead at foot height (0.1 up), nothing lies within 1 unit
	/// ahead at 3.1 up, and the obstacle is not tagged Enemy. It then zeroes velocity, applies an
	/// upForce impulse, and 0.3 s later pushes forward by flontForce in local space.
	/// </summary>
	private void Climbing() {
        // 転がってるとき(アニメーション中)は飛び上がらない
        if(animator.GetBool("ForwardRoling") == true) {
            return;
        }
        RaycastHit ledgeHit;
        RaycastHit headHit;
        Vector3 playerUp = Vector3.up;
        float headRayLeight = 3f;
        Vector3 ledgeRayOrigin = nowPos + playerUp * 0.1f;
        
        // 転がる方向にオブジェクトがあるか
        if (Physics.Raycast(ledgeRayOrigin, transform.forward, out ledgeHit, 6f) == false) {
            return;
        }
        
        // ぶつかったら跳び越えるオブジェクトに頭がぶつからないか
        if (Physics.Raycast(ledgeRayOrigin + playerUp * headRayLeight, transform.forward,  out headHit, 1f) == true) {
            return;
        }

        // ぶつかったらがオブジェクトが敵だったら跳び越えない
        if (ledgeHit.collider.CompareTag("Enemy") == true) {
            return;
        }

        // アニメーションさせる
        Animation("ForwardRoling", true);
        StartCoroutine(DelayCoroutine(0.4f, () => {
            Animation("ForwardRoling", false);
        }));

        // スピードを消す
        rb.velocity = Vector3.zero;
        // 上方向と進行方向にそれぞれ力をかける
        rb.AddForce(new Vector3(0f, upForce, 0), ForceMode.Impulse);
        StartCoroutine(DelayCoroutine(0.3f, () => {
            rb.AddRelativeForce(new Vector3(0f, 0f, flontForce));
        }));
	}

	/// <summary>
	/// Enemy contact always knocks the player back. During a grapple the hit counts as an attack: a
	/// back roll, combo + 1 and the MultiStrike reward. Otherwise the player takes the enemy's
	/// attackPower (subject to the damage cooldown) and respawns once life is no longer positive.
	/// </summary>
	void OnCollisionEnter(Collision collision) {
		if (collision.gameObject.tag == "Enemy")
        {
			// 弾かれる
            KnockBack(collision, KnockBackPower);
            this.isAttackEnemy = false;

            if (isDuringGrapple)
            {
                atomSource = soundMgr.GetCreatedPfCASource(nowPos, (int)SoundManager_01.SEType.SE_ATTACKED);
                atomSource.Play();
                Animation("BackRoling", true);
                StartCoroutine(DelayCoroutine(0.2f, () => {
                    Animation("BackRoling", false);
                }));
                multiStrikeCount++;
                this.MultiStrike(multiStrikeCount);
            }
            else
            {
                atomSource = soundMgr.GetCreatedPfCASource(nowPos, (int)SoundManager_01.SEType.SE_DAMAGED);
                atomSource.Play();
                this.Damage(collision.gameObject.GetComponent<Enemy>().attackPower);
                if (IsAlive() == false)
                {
                    Resporn();
                }
            }
		}

		// Touching a Cloud records the height for FixedUpdate's movement hold and starts a
		// respawn.
		if(collision.gameObject.tag == "Cloud"){
            cloudHeight = nowPos.y;
            isDuringCloudReturn = true;
            Resporn();
        }
        // Any collision during a grapple, enemy or not, sets this flag, and Grapple ends the
        // grapple on its next step.
        if (isDuringGrapple) {
            isCollisionOther = true;
        }
	}

	void OnCollisionStay(Collision collision) {
		isColObj = collision.gameObject;
	}

	void OnCollisionExit(Collision collision) {
		isColObj = null;
    }

    /// <summary>
    /// Entering or leaving a PassLeaf trigger plays the same sound. Entering a RespornPoint trigger
    /// moves the respawn Transform to that trigger's position.
    /// </summary>
    private void OnTriggerEnter(Collider other)
    {
        // 落ち葉のグレーチング床に入った時
        if (other.gameObject.CompareTag("PassLeaf"))
        {
            atomSource = soundMgr.GetCreatedPfCASource(nowPos, (int)SoundManager_01.SEType.SE_PASS);
            atomSource.Play();
        }
        
        // リスポーン地点に入った時
        if (other.gameObject.CompareTag("RespornPoint"))
        {
            Debug.Log(other.gameObject.name);
            respornPoint.position = other.gameObject.transform.position;
            Debug.Log(respornPoint.transform.position);
        }


    }

    private void OnTriggerExit(Collider other)
    {
        if (other.gameObject.CompareTag("PassLeaf"))
        {
            atomSource = soundMgr.GetCreatedPfCASource(nowPos, (int)SoundManager_01.SEType.SE_PASS);
            atomSource.Play();
        }
    }


	/// <summary>
	/// Editor drawing of the reticle cast and the ground cast. On a miss the out hit keeps its
	/// default distance of 0, so the line has zero length. It also writes the shared myRay and hit
	/// fields.
	/// </summary>
	void OnDrawGizmos() {
		float DebugLineLength = 1f;
        myRay = new Ray(freeLookCam.transform.position, Camera.main.transform.forward);
        Physics.SphereCast(myRay, 1f, out hit, grappleDistance);
		Gizmos.DrawRay(freeLookCam.transform.position, Camera.main.transform.forward*hit.distance);
		Gizmos.DrawWireSphere(freeLookCam.transform.position + Camera.main.transform.forward * hit.distance, DebugLineLength);


        Vector3 origine = nowPos + Vector3.up;
        Ray ray = new Ray(origine, Vector3.down);
        RaycastHit hit2;
        Physics.SphereCast(ray, 0.3f, out hit2, 1f);
        Gizmos.DrawRay(nowPos + Vector3.up, Vector3.down * hit2.distance);
        Gizmos.DrawWireSphere(nowPos + Vector3.up + Vector3.down * hit2.distance, 0.3f);

    }
    /// <summary>
    /// The impulse points away from the enemy's center horizontally, scaled to backKnockBackForce,
    /// with a fixed upward part of upKnockBackForce; the whole vector is then multiplied by power.
    /// Example: enemy 2 units east, back 5, up 3, power 2 gives (-10, 6, 0). Directly above the
    /// enemy, only the upward part remains.
    /// </summary>
    void KnockBack(Collision collision, float power) {
        Vector3 velocity = nowPos - collision.transform.position;
        //　敵から遠ざかる方向に力を加える
        velocity.y = 0;
        velocity = velocity.normalized * backKnockBackForce;
        velocity.y = 1f * upKnockBackForce;
        rb.velocity = Vector3.zero;
        rb.AddForce(velocity * power, ForceMode.Impulse);
    }


    /// <summary>
    /// Left Shift turns enhanced stats on. A later Shift press, or the sun gauge at 0 or below,
    /// restores the defaults. With an empty gauge a press still powers up, and the next frame's
    /// call reverts it.
    /// </summary>
    void PowerUp()
    {
        if (Input.GetKeyDown(KeyCode.LeftShift) && !isPowerUp)
        {
            isPowerUp = true;
            attackPower = enhancedAttackPower;
            walkSpeed = enhancedWalkSpeed;
            grapplingSpeed = enhancedGrapplingSpeed;
            powerUpParticle.SetActive(true);
        }
        else if(Input.GetKeyDown(KeyCode.LeftShift) || nowSunPower <= 0)
        {
            isPowerUp = false;
            attackPower = defaultAttackPower;
            walkSpeed = defaultWalkSpeed;
            grapplingSpeed = defaultGrapplingSpeed;
            powerUpParticle.SetActive(false);
            enhancedAttackRange.SetActive(false);
        }
    }

    /// <summary>
    /// Combo reward by count: 0 restores default attack power unless powered up, 1 does nothing, 2
    /// adds 10 to the sun gauge, and 3 or more also set attack power to 2. Example: a third grapple
    /// hit before landing adds 10 to nowSunPower. Nothing here caps the gauge at maxGage.
    /// </summary>
    void MultiStrike(int argCount) {
        switch(argCount) {
            case 0:
                if (isPowerUp)
                {
                    break;
                } else
                {
                    attackPower = defaultAttackPower;
                    break;
                }
            case 1:
                break;
            case 2:
				nowSunPower += 10;
				break;
			case 3:
				nowSunPower += 10;
				attackPower = 2;
				break;
			default:
                nowSunPower += 10;
                attackPower = 2;
                break;

        }
    }

    /// <summary>
    /// Walks by velocity correction. The target is the player's facing times input strength
    /// (absolute values of both axes, length clamped to 1) times moveSpeed. Subtracting the current
    /// velocity gives the correction, clamped per axis with y zeroed so gravity is untouched.
    /// Example: moveSpeed 5, full forward input, current (0,0,2) facing +z gives a correction of
    /// (0,0,3). mass × correction / fixedDeltaTime applied as Force delivers about that change in
    /// one step.
    /// </summary>
    void Move(float moveSpeed) {
        
        //移動方法
        Vector3 axis = new Vector3(Input.GetAxis("Horizontal"), 0, Input.GetAxis("Vertical"));
        // 入力情報に移動させたいスピードを掛ける
        Vector3 speed = Vector3.ClampMagnitude(transform.forward * Mathf.Abs(axis.z) + transform.forward * Mathf.Abs(axis.x), 1f) * moveSpeed - rb.velocity;
        // 正規化して移動スピード(0 ~ 1)をかける 棒密入力キーを押した方向にスピードYは0に指定したスピードにしてあげる
        speed = new Vector3(Mathf.Clamp(speed.x, -moveSpeed, moveSpeed), 0, Mathf.Clamp(speed.z, -moveSpeed, moveSpeed));

        // 速度が入っているか
        this.objSpeed = speed.magnitude;

        // Input turned by the camera yaw. The body rotates toward it at 600 degrees per second,
        // and movement always follows the facing rather than the raw input.
        Vector3 velocityDirection = Quaternion.AngleAxis(Camera.main.transform.eulerAngles.y, Vector3.up) * axis.normalized;

        // 回転スピード上がる時の早さ
        float rotationSpeed = 600f * Time.deltaTime;
        Quaternion lookRotation = transform.rotation;
        // 指定した方向へ一定方向に速度を変化させていく AddForce(力を加えるやつ)VelocityChangeは質量を無視して変化させられる
        rb.AddForce(rb.mass * speed / Time.fixedDeltaTime, ForceMode.Force);
        if (velocityDirection.magnitude > 0.5)
        {
            // 動いている方向と上方向の角度を作り その角度をぷれいやーに置き換える 欲求先の角度を指定、VelocityDirectionは正面方向を取ってVectorUpはRoll回転みたいなもの
            lookRotation = Quaternion.LookRotation(velocityDirection, Vector3.up);
        }

            // 関数を呼び出した瞬間の角度に0に向かってスピードRotate／欲求先を一定スピードで繰り返すプレイヤーの角度（滑らかに移動）の角度を出力してくれる
        transform.rotation = Quaternion.RotateTowards(transform.rotation, lookRotation, rotationSpeed);

        // Footsteps play at most every 0.3 s, only while grounded and while the correction
        // magnitude is at least 0.1. objSpeed is the size of the correction rather than the body's
        // speed.
        if (this.objSpeed >= 0.1f && this.footstepTimeCount >= 0.3f && isGrounded)
        {
            footstepTimeCount = 0;
            atomSource = soundMgr.GetCreatedPfCASource(nowPos, 4);
            atomSource.Play();
        }
	}
	//	Rayの照射と蔦の展開、終了
	void Grapple(){
		// クールタイムがあるとき
        if(grapplingCoolTime > 0f){
            return;
        }
		GrappleSetUp();
		if(!isDuringGrapple){
			return;
		}
        if(!alreadyOut){
            zoomOutFOV = true;
            alreadyOut = true;
        }
		// The anchor is read back from ivyHead every step. Since ivyHead is parented to the hit
		// object, the grapple point follows that object when it moves.
		grapplePoint = ivyHead.transform.position;
        //　蔦をアニメーションさせて軌道を実装し始点、終点を明確にする
        CalcStraightPos();
        Animation("idling", false);
		if(Input.GetKey(KeyCode.Space) || isCollisionOther || Vector3.Distance(grapplePoint, nowPos) <= grappleEndDistance) {
            zoomInFOV = true;
            zoomOutFOV = false;
            alreadyOut = false;
			EndGrapple();
			canClimbing = true;
            // ivyHead is re-parented to the player before being hidden, so it no longer follows
            // the old target.
            ivyHead.transform.parent = gameObject.transform;
			ivyHead.SetActive(false);
			StartCoroutine(DelayCoroutine(0.4f, () => {
				canClimbing = false;
			}));

        }

        
	}

    /// <summary>
    /// Starts a grapple while mouse button 0 is held, the camera sphere cast hits within
    /// grappleDistance, and no grapple is active; the object currently touched is refused. It
    /// anchors ivyHead to the hit transform, records the start distance, hides the first child,
    /// starts the one-shot and looping sounds, and spawns ivyDivision rope segments at the player.
    /// </summary>
    void GrappleSetUp() {
		myRay = new Ray(freeLookCam.transform.position, Camera.main.transform.forward);
        // 右クリックを押したらRayを照射する あたっていることと、敵に当たっていないか、できる状態かどうか
        if (Input.GetMouseButton(0) && Physics.SphereCast(myRay, 1f, out hit, grappleDistance) && !isDuringGrapple) {
            if (hit.transform.gameObject == isColObj)
            {
                return;
            }
            nowJumpTimes = 0;
			isDuringGrapple = true;
			isAttackable = true;
			ivyHead.SetActive(true);
			ivyHead.transform.parent = hit.transform;
			ivyHead.transform.position = hit.point;
			grapplePoint = hit.point;
            grappleStartDist = Vector3.Distance(grapplePoint, nowPos);
			acceralationParticle.Play();
            
            // 滑空確立時のプレイヤーの回転を記憶し滑空終了時に元の回転にして蔦の先にいる状態を無くす
            playerRot = Quaternion.AngleAxis(Camera.main.transform.eulerAngles.y, Vector3.up);
            // The first child stays hidden until EndGrapple or EndSwing shows it again.
            transform.GetChild(0).gameObject.SetActive(false);
            atomSource = soundMgr.GetCreatedPfCASource(nowPos, 7);
            atomSource.Play();
            // The loop is attached to the player so it follows it. CalcStraightPos drives its
            // WindNoise control and EndGrapple stops it.
            atomLoopSource = soundMgr.GetCreatedPfCASourceWithParent(nowPos, this.gameObject, 8);
            atomLoopSource.Play();

            for(int j = 0; j < ivyDivision; j++) {
				ivyPrefabs2[j] = Instantiate(ropePrefab, nowPos, Quaternion.identity);
			}
			CalcStraightIvyAngle();
		}
	}

    //  蔦粒子生成
    private void CalcStraightIvyAngle()
    {
        // Bends the grapple rope along a cubic Bezier curve from ivyRoot to the anchor. One
        // control point sits a quarter of the rope length above the player, and the other a
        // quarter of the way back from the anchor, giving an upward bow. Segment i sits at t =
        // i/ivyDivision and faces the sample at t + 1/ivyDivision, with y scale half their gap.
        // Example: ivyDivision 4 places segments at t 0, 0.25, 0.5 and 0.75.
        float lengthOfLine = Vector3.Distance(nowPos, grapplePoint) ;
        Vector3 beziTop = ivyRoot.position;
        Vector3 beziControl_1 = nowPos 
            + transform.up * lengthOfLine / 4;
        Vector3 beziControl_2 = grapplePoint 
            + (nowPos - grapplePoint) / 4;
        Vector3 beziBottom = grapplePoint;
    for (int i = 0; i < ivyDivision; i++)
        {
            // 太郎次郎を均等に分けているよ〜
            float tPrev = 1f / ivyDivision * i;
            float tNext = tPrev + 1f / ivyDivision;
            // L(t)=p0(1-t)3+3p1t(1-t)2+ 3p2t2(1-t) + p3t3 みたいな感じでも表記できる
            Vector3 coordinatePrev = Mathf.Pow(1f - tPrev, 3) * beziTop
                + 3 * tPrev * Mathf.Pow(1 - tPrev, 2) * beziControl_1
                + 3 * tPrev * tPrev * (1 - tPrev) * beziControl_2
                + Mathf.Pow(tPrev, 3) * beziBottom;
            Vector3 coordinateNext = Mathf.Pow(1f - tNext, 3) * beziTop
                + 3 * tNext * Mathf.Pow(1 - tNext, 2) * beziControl_1
                + 3 * tNext * tNext * (1 - tNext) * beziControl_2
                + Mathf.Pow(tNext, 3) * beziBottom;

            //  ここで蔦粒子を設置させるよ
            ivyPrefabs2[i].transform.position = coordinatePrev;
            //　座標でベジエ曲線を引いて変更しているから前の座標から向きを変える
            ivyPrefabs2[i].transform.forward = coordinateNext - coordinatePrev;
            //  指定した方向を正面にしてるからつたが倒れているから丈夫になおす
            ivyPrefabs2[i].transform.Rotate(90, 0, 0);
            //  一個のオブジェクトを蔦に沿わすように動的に生成して
            //  組み合わせて動的に蔦に見せるようにする
            ivyPrefabs2[i].transform.localScale = new Vector3(1, (coordinateNext - coordinatePrev).magnitude / 2, 1);
        }
    }
 
    private void CalcStraightPos() {
        
		// distDiff is how far the player has travelled past the first acceleratingDist units, 0
		// before that. For example, start 50, acceleratingDist 10 and current distance 20 give
		// distDiff 20.
		float distDiff = Mathf.Max(0f, -acceleratingDist + grappleStartDist - Vector3.Distance(grapplePoint, nowPos));
        // speedRate = (distDiff × 0.05)² × 0.25, clamped to 1–3. It stays at 1 until distDiff
        // reaches 40, then grows quadratically and caps at 3 from about 69.3. Example: distDiff 60
        // gives 3² × 0.25 = 2.25.
        float speedRate = (float) Math.Max(1, Math.Min(3, Math.Pow(distDiff * 0.05, 2) * 0.25));

        // Maps the 1–3 range onto 0–1 for the WindNoise control; 2.25 becomes 0.625.
        float normalizedWind = Mathf.InverseLerp(1, 3, speedRate);

        atomLoopSource.SetAisacControl("WindNoise", normalizedWind);

        // At a rate of 1.5 (distDiff about 49) the effect switches to the stronger particles,
        // which keep playing until EndGrapple.
        if (!moreAcceralationParticle.isPlaying && speedRate >= 1.5) {
            acceralationParticle.Stop();
            moreAcceralationParticle.Play();
        }
        // Target velocity points at the anchor at grapplingSpeed × speedRate. Because the length
        // is clamped to 1, it shrinks in proportion within 1 unit of the anchor. Subtracting the
        // current velocity and applying mass × difference / fixedDeltaTime reaches the target in
        // about one step and cancels sideways drift.
        Vector3 velocity = grapplePoint - nowPos;
        //　蔦に引っ張られる方向にスピードを指定する
		velocity = Vector3.ClampMagnitude(velocity, 1f) * (grapplingSpeed * speedRate);
        //　引っ張られた時に戻ってくる速さを消す
		velocity -= rb.velocity;
        Quaternion rotationPrefab = Quaternion.FromToRotation(Vector3.up, Vector3.forward);       // Prefabの軸補正

        Vector3 ropectrlRotation = (grapplePoint - nowPos).normalized;          // 突き刺した座標へむかうベクトルを計算
        // The extra rotation maps local up onto forward, so the body's up axis points at the
        // anchor.
        transform.rotation = Quaternion.LookRotation(ropectrlRotation, Vector3.up) * rotationPrefab;                  // Quaternion.LookRotation(大事)
		acceralationParticle.transform.rotation = Quaternion.LookRotation(ropectrlRotation, Vector3.up);
		moreAcceralationParticle.transform.rotation = Quaternion.LookRotation(ropectrlRotation, Vector3.up);
        //　指定した方向に力を加える
		rb.AddForce(rb.mass * velocity / Time.fixedDeltaTime , ForceMode.Force);
	}

    // 力を加えたパーティクルを消す
    void EndGrapple() {
        // 滑空終了時にプレイヤーの回転を元に戻す
        transform.rotation = playerRot;
		// Ends the grapple: restores the captured yaw, clears the flags so the grapple paths in
		// Update and FixedUpdate stop, shows the child again, destroys the rope segments, stops
		// particles and the loop sound, and restarts the cooldown from defaultgrapplingCoolTime.
		isDuringGrapple = false;
		isAttackable = false;
        isCollisionOther = false;
        transform.GetChild(0).gameObject.SetActive(true);
        foreach (GameObject ivy in ivyPrefabs2)
        {
            Destroy(ivy);
        }
        Animation("idling", true);
        
		acceralationParticle.Stop();
		moreAcceralationParticle.Stop();
        atomSource = soundMgr.GetCreatedPfCASource(nowPos, 6);
        atomSource.Play();
        atomLoopSource.Stop();
        grapplingCoolTime = defaultgrapplingCoolTime;
        Destroy(instantRope);
    }
    //　ワイヤー射出時の蔦生成をする場所、終われば振り子移動をする  
    private void Swing()
    {
        // ワイヤー展開
        SwingSetUp();
        // SwingSetUp runs first on every step, and the rest runs only once a swing is active.
        if(!isDuringSwing)
        {
            return;
        }
        // 振り子移動
        CalcSwingPos();
        // The position is set directly from the integrated swing velocity rather than through the
        // Rigidbody, whose gravity SwingSetUp turned off.
        transform.position = nowPos + velocity * Time.fixedDeltaTime;
        if (Input.GetKey(KeyCode.Space)) {
            // 空中に飛んで着地する
            EndSwing();
        }
    }

    /// <summary>
    /// Starts a swing while mouse button 1 is held, the camera sphere cast hits within
    /// grappleDistance, and no swing is active. It disables Rigidbody gravity, zeroes both
    /// velocities, stores the hit point as the pivot, flags Enemy targets, hides the first child
    /// and spawns the swing rope segments. Unlike GrappleSetUp it does not refuse the touched
    /// object.
    /// </summary>
    void SwingSetUp()
    {
        myRay = new Ray(freeLookCam.transform.position, Camera.main.transform.forward);
        // 右クリックを押したらRayを照射する あたっていることと、できる状態かどうか
        if (Input.GetMouseButton(1) && Physics.SphereCast(myRay, 1f, out hit, grappleDistance) && !isDuringSwing)
        {
            nowJumpTimes = 0;
            isDuringSwing = true;
            isAttackable = true;

            rb.useGravity = false;
            rb.velocity = Vector3.zero;
            if (hit.transform.gameObject.tag == "Enemy")
            {
                isAttackEnemy = true;
            }
            wireActionPoint = hit.point;
            velocity = Vector3.zero;
            transform.GetChild(0).gameObject.SetActive(false);
            for(int i = 0; i < ivyDivision; i++)
            {
                ivyPrefabs[i] = Instantiate(ropePrefab, nowPos, Quaternion.identity);
            }
            CalcSwingIvyAngle();
        }
    }
    
    private void CalcSwingIvyAngle()
    {
        // Uses the same Bezier layout as the grapple rope, but starts 0.9 units above the player's
        // position instead of at ivyRoot, and ends at the swing pivot.
        float lengthOfLine = Vector3.Distance(nowPos, wireActionPoint) ;
        Vector3 beziTop = nowPos + new Vector3(0, 0.9f, 0);
        Vector3 beziControl_1 = nowPos 
            + transform.up * lengthOfLine / 4;
        Vector3 beziControl_2 = wireActionPoint 
            + (nowPos - wireActionPoint) / 4;
        Vector3 beziBottom = wireActionPoint;

        for (int i = 0; i < ivyDivision; i++)
        {
            float tPrev = 1f / ivyDivision * i;
            float tNext = tPrev + 1f / ivyDivision;
            Vector3 coordinatePrev = Mathf.Pow(1f - tPrev, 3) * beziTop
                + 3 * tPrev * Mathf.Pow(1 - tPrev, 2) * beziControl_1
                + 3 * tPrev * tPrev * (1 - tPrev) * beziControl_2
                + Mathf.Pow(tPrev, 3) * beziBottom;
            Vector3 coordinateNext = Mathf.Pow(1f - tNext, 3) * beziTop
                + 3 * tNext * Mathf.Pow(1 - tNext, 2) * beziControl_1
                + 3 * tNext * tNext * (1 - tNext) * beziControl_2
                + Mathf.Pow(tNext, 3) * beziBottom;

            ivyPrefabs[i].transform.position = coordinatePrev;
            ivyPrefabs[i].transform.forward = coordinateNext - coordinatePrev;
            ivyPrefabs[i].transform.Rotate(90, 0, 0);
            ivyPrefabs[i].transform.localScale = new Vector3(1, (coordinateNext - coordinatePrev).magnitude / 2, 1);
        }
    }

    private void CalcSwingPos()
    {
        // Integrates pendulum motion in 200 substeps per physics step with triple gravity. Each
        // substep adds gravity plus a pull toward the pivot of size (v² + dir·g) / rope length,
        // with the rope length measured once per call. Vector2.Dot converts both vectors to
        // Vector2, so only x and y enter the dot product. Example: fixedDeltaTime 0.02 gives
        // substeps of 0.0001 s.
        int repeatNum = 200;
        Vector3 newPos = nowPos;
        float dt = Time.fixedDeltaTime / repeatNum;
        Vector3 gravity = Physics.gravity * 3;
        // 支点からプレイヤーまでの長さ
        float distance2Wire = Vector3.Distance(nowPos, wireActionPoint);

        for (int i=0; i<repeatNum; i++)
        {
        

            Vector3 dir = newPos - wireActionPoint;

            Vector3 centripetal = -(velocity.sqrMagnitude + (Vector2.Dot(dir,gravity)))
                / distance2Wire * dir.normalized;
            velocity += (gravity + centripetal) * dt;
            newPos += velocity * dt;


        }
    }

    // 滑空終了時に力を加える
    void EndSwing()
    {
        // Leaving a swing adds a 15-unit upward impulse, restores gravity and the hidden child,
        // and destroys the swing rope segments.
        rb.AddForce(new Vector3(0f, 15f, 0f), ForceMode.Impulse);
        isDuringSwing = false;
        isAttackable = false;
        rb.useGravity = true;
        transform.GetChild(0).gameObject.SetActive(true);

        Destroy(pivot);
        foreach (GameObject ivy in ivyPrefabs)
        {
        Destroy(ivy);
        }
    }


    /// <summary>
    /// A Space press while jumps remain cancels any downward speed (upward speed is kept), adds a
    /// 4-unit upward impulse, counts the jump and plays a sound. Grapple and Swing also watch Space
    /// in FixedUpdate to end themselves.
    /// </summary>
    void Jump() {
        // ジャンプ状態だったらジャンプして滑空を終了する
        if (Input.GetKeyDown(KeyCode.Space) && nowJumpTimes < maxJumpTimes) {
            Vector3 velocity = rb.velocity;
            velocity.y = Mathf.Max(rb.velocity.y, 0);
            rb.velocity = velocity;
            this.rb.AddForce(new Vector3(0, 4f, 0), ForceMode.Impulse);
            nowJumpTimes++;
            atomSource = soundMgr.GetCreatedPfCASource(nowPos, 5);
            atomSource.Play();
        }
    }
    /// <summary>
    /// Only clears the swing flag. EndSwing is not called, so gravity, the rope segments and the
    /// hidden child stay as they are.
    /// </summary>
    public void CollisionEnemy() {
        // 空中にとぶ
        isDuringSwing = false;
    }
    /// <summary>
    /// The overload chosen by the argument type sets a trigger, a bool or a float parameter on the
    /// Animator.
    /// </summary>
    private void Animation(string name)   {
        animator.SetTrigger(name);
    }
     private void Animation(string name, bool argbool)   {
       animator.SetBool(name, argbool);
    }
     private void Animation(string name, float num)   {
        animator.SetFloat(name, num);
    }
    // ダメージ量と無敵時間のコードは呼び出し側に挿入する必要がある
    public void Damage(float power)
    {
        // Hits during the cooldown are ignored. An accepted hit lowers the gauge and life by power
        // and restarts the cooldown, and life may go below zero.
        if (this.damageCoolTime <= 0)
        {
            hpGage.GaugeReduction(power, 1f);
            this.life -= power;
            this.damageCoolTime = this.defaultDamageCoolTime;
        }
    }

    /// <summary>
    /// Runs action after delayTime seconds of scaled time, skipping a null action. It times every
    /// delayed step in this class: the respawn fades, the animation resets, the climb window and
    /// the vault push.
    /// </summary>
    IEnumerator DelayCoroutine(float delayTime, Action action)
    {
        //delayTime秒止まる
        yield return new WaitForSeconds(delayTime);
        //受け取った処理を実行
        action?.Invoke();
    }
}
