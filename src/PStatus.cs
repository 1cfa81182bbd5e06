using System.Collections;
using System;
using UnityEngine;
using Cinemachine;
using TMPro;
using UnityEngine.UI;

//ダメージインターフェースの実装クラス
public class PStatus : MonoBehaviour, IDamage
{
    //ピノスを初期値にする

    [SerializeField]
    [Header("ピノス基礎能力設定")]
    public float maxLife; //最大HP
    [SerializeField, Tooltip("初期値")]
    private float life; //HP
    [SerializeField]
    public int attackPower; //攻撃力
    [SerializeField]
    public float maxSunPower; //最大光量
    [SerializeField]
    public float walkSpeed; //移動速度
    [SerializeField]
    public int maxJumpTimes; //最大ジャンプ回数
    [SerializeField]
    public float grapplingSpeed; //蔦移動速度
    [SerializeField]
    public float grapplingCoolTime; //蔦攻撃の移動のクールタイム
    [SerializeField]
    private float damageCoolTime;


    [SerializeField]
    [Header("ピノス光合成強化時能力")]
    public float sunPowerDownRate; //光量減少量
    [SerializeField]
    public int enhancedAttackPower; //攻撃力
    [SerializeField]
    public float enhancedWalkSpeed; //移動速度
    [SerializeField]
    public float enhancedGrappleSpeed; //蔦移動速度

    [SerializeField, Tooltip("ピノス強化時の視野角")]
    public float enhancedFOV;
    [SerializeField, Tooltip("ピノス非強化時の視野角")]
    public float defFOV;

    [SerializeField]
    [Header("UI設定")]
    private Slider sunPowerGauge; //光量ゲージ
    [SerializeField]
    public TextMeshProUGUI comboCountText; //ComboCountの文字

    [SerializeField]
    public GameObject comboText; //コンボ文字

    //HPゲージ
    private HPGage hpGauge;

    [SerializeField]
    private Fade canvas;
    [SerializeField]
    private float startFadeTime;

    [SerializeField]
    private Transform startPoint;
    


    [SerializeField]
    private DamagePanel damagePanel;
    [SerializeField]
    private float alphaDamagePanel;

    //↓↓外部から参照する関数

    [SerializeField]
    [Header("ピノス基礎能力現在値（確認用）")]
    public float _life;
    [SerializeField]
    public int _attackPower;
    [SerializeField]
    public float _sunPower;
    [SerializeField]
    public float _walkSpeed;
    [SerializeField]
    public int _jumpTimes;
    [SerializeField]
    public float _grapplingSpeed;
    [SerializeField]
    public float _grapplingCoolTime;
    [SerializeField]
    private float _damageCoolTime;



    //ピノスの雲に触れた回数
    [SerializeField]
    public int comboCount;

    private Vector3 nowPos;

    private PState pState;

    private Rigidbody rb;

    /// <summary>
    /// Set to startPoint in Start; Resporn moves the player to this point.
    /// </summary>
    public Transform respornPoint;

    private SoundManager_01 soundMgr;
    private CriWare.CriAtomSource atomSource;


    private CinemachineImpulseSource cinemachineImpulseSource;
    private void Awake()
    {
        soundMgr = GameObject.Find("CRIAtom").GetComponent<SoundManager_01>();
    }
    private void Start()
    {
        _life = life;
        _attackPower = attackPower;
        _sunPower = maxSunPower;
        _walkSpeed = walkSpeed;
        _grapplingSpeed = grapplingSpeed;
        _damageCoolTime = damageCoolTime;
        comboCount = 0;

        sunPowerGauge.maxValue = maxSunPower;
        sunPowerGauge.value = _sunPower;
        comboCountText.gameObject.SetActive(false);
        comboText.SetActive(false);

        //UI
        hpGauge = FindObjectOfType<HPGage>();
        //bool
        pState = GetComponent<PState>();
        rb = GetComponent<Rigidbody>();
        cinemachineImpulseSource = GetComponent<CinemachineImpulseSource>();

        //当たり判定用
        respornPoint = startPoint;

        // Hands this component to the HP gauge.
        hpGauge.SetPinos(this);
    }

    private void Update()
    {
        comboCountText.text = comboCount.ToString();
        sunPowerGauge.value = _sunPower; //光量の値を光量変数に入る同じ値にする

        nowPos = transform.position;


        //デバッグ用リスポーン
        if (Input.GetKey(KeyCode.E) && Input.GetKey(KeyCode.I))
        {
            // Drains the gauge by the current life and zeroes it, so the check below starts a
            // respawn in the same frame.
            if(pState.isAlive)
            {
                hpGauge.PinosGaugeReduction(_life, 1);
                _life = 0;
            }
            
        }

        // isAlive turns false here and true only at the end of Resporn, so each death starts one
        // respawn.
        if(nowPos.y <= -50.0f && pState.isAlive && !pState.isBoss)
        {
            pState.isAlive = false;
            Resporn();
        }

        if(_life <= 0 && pState.isAlive)
        {
            pState.isAlive = false;
            Resporn();
        }
    }
    private void FixedUpdate()
    {
        nowPos = transform.position;

        //クールタイム減少
        if(_damageCoolTime >= 0)
        {
            _damageCoolTime -= Time.fixedUnscaledDeltaTime;
        }

        if(_grapplingCoolTime >= 0)
        {
            _grapplingCoolTime -= Time.fixedUnscaledDeltaTime;
        }
    }

    

    //ダメージインターフェースクラス用の関数

    //ダメージを受けたときにヒットストップと振動を追加
    public void Damage(int power)
    {
        // Hits are ignored while the damage cooldown runs and for the whole of a grapple.
        if(_damageCoolTime > 0 || pState.isDuringGrapple)
        {
            return;
        }

        DamagePuroduction();

        hpGauge.PinosGaugeReduction(power, 1);
        _life -= power;

        // The cooldown restarts from its base value after every hit taken.
        _damageCoolTime = damageCoolTime;
    }

    private void Resporn()
    {
        atomSource = soundMgr.GetCreatedPfCASource(nowPos, 30);
        atomSource.Play();
        canvas.fadePanel.SetActive(true);
        // Life is refilled at once, so the zero-life check in Update has nothing to act on during
        // the fade.
        _life = maxLife;
        Debug.Log("1");
        // Steps: wait startFadeTime and fade out; wait fadeSpeed + 0.1 s, reset and teleport; wait
        // 0.1 s and fade in. With startFadeTime 1 and fadeSpeed 1, the fade-in starts 2.2 s in.
        StartCoroutine(DelayCoroutine(startFadeTime, () =>
        {
            canvas.fadeOut = true;
            Debug.Log("2");
            StartCoroutine(DelayCoroutine(canvas.fadeSpeed + 0.1f, () =>
            {
                canvas.fadeOut = false;
                // Velocity is cleared before the teleport so the fall speed does not carry over.
                rb.velocity = Vector3.zero;
                transform.position = respornPoint.position;
                // Life is refilled again with the gauge, since a hit during the fade may have
                // lowered it; a negative reduction of maxLife refills the HP gauge.
                _life = maxLife;
                hpGauge.PinosGaugeReduction(-maxLife, 1);
                canvas.ResetEvent();
                pState.isAlive = true;
                Debug.Log("3");
                StartCoroutine(DelayCoroutine(0.1f, () =>
                {
                    Debug.Log("4");
                    canvas.fadeIn = true;
                    Debug.Log("5");
                }));

            }));

        }));
    }

    /// <summary>
    /// WaitForSeconds runs on scaled time, unlike the cooldowns.
    /// </summary>
    private IEnumerator DelayCoroutine(float delayTime, Action action)
    {
        yield return new WaitForSeconds(delayTime);
        action?.Invoke();
    }

    private void DamagePuroduction()
    {
        cinemachineImpulseSource.GenerateImpulse();
        // Shows the damage panel in its default colour with alphaDamagePanel as alpha.
        damagePanel.image.color = new Color(damagePanel.defR, damagePanel.defG, damagePanel.defB, alphaDamagePanel);
    }
}
