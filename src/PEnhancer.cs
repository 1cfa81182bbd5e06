/*
 * Runs the player's power-up mode and combo rewards. LeftShift toggles the power-up while there is
 * sun power. The power-up raises attack, walk and grapple speeds, and FixedUpdate drains sun power
 * while it lasts. A power-up also ends when sun power reaches zero. CheckComboCount compares
 * comboCount, which PCollisionChecker raises, with the last seen value, and on any change applies
 * the bonus for the new count. The camera FOV eases between the normal and enhanced values. In
 * Update, ResetComboCount runs before CheckComboCount, so a reset on landing is handled in the
 * same frame.
 */
using Cinemachine;
using CriWare;
using UnityEngine;

public class PEnhancer : MonoBehaviour
{
    [SerializeField] private GameObject powerUpEffect; //パワーアップエフェクト
    [SerializeField, Header("視野角の変更速度（1秒間に変更させる数）")] private float changeFOVTime;
    [SerializeField] private CinemachineFreeLook freeLookCamera;  // カメラ
    [SerializeField] private PosproTest posproTest;
    PState pState;
    PStatus pStatus;
    PIvyMover pIvyMover;
    int _comboCount;
    private Vector3 nowPos;
    private SoundManager_01 soundMgr;
    private CriAtomSource atomSource;

    void Awake()
    {
        soundMgr = GameObject.Find("CRIAtom").GetComponent<SoundManager_01>();
    }


    void Start()
    {
        pState = GetComponent<PState>();
        pStatus = GetComponent<PStatus>();
        // Taking the starting count here stops the first frame from treating the starting value as
        // a change.
        _comboCount = pStatus.comboCount;
        powerUpEffect.SetActive(false);
    }

    void Update()
    {
        nowPos = transform.position;
        PowerUp();
        ResetComboCount();
        CheckComboCount();

        ChangeFOVforEnhance();
    }

    void FixedUpdate()
    {
        nowPos = transform.position;
        if (pState.isDuringPowerUp)
        {
            // sunPowerDownRate is per second, so each physics step drains its share.
            pStatus._sunPower -= pStatus.sunPowerDownRate * Time.fixedDeltaTime;
        }
    }

    //　攻撃力UP
    void PowerUp()
    {
        // Entry requires a fresh LeftShift press, no active power-up and sun power above zero.
        if (Input.GetKeyDown(KeyCode.LeftShift) &&
            pState.isDuringPowerUp == false &&
            pStatus._sunPower > 0f)
        {
            pState.isDuringPowerUp = true;
            pStatus._attackPower = pStatus.enhancedAttackPower;
            pStatus._walkSpeed = pStatus.enhancedWalkSpeed;
            pStatus._grapplingSpeed = pStatus.enhancedGrappleSpeed;

            atomSource = soundMgr.GetCreatedPfCASource(nowPos, (int)SoundManager_01.SEType.SE_POWER_UP);
            atomSource.Play();

            powerUpEffect.SetActive(true);
            posproTest.PowerUpEffectOn();
        }
        else if (Input.GetKeyDown(KeyCode.LeftShift) || pStatus._sunPower <= 0f)
        {
            pState.isDuringPowerUp = false;
            pStatus._attackPower = pStatus.attackPower;
            pStatus._walkSpeed = pStatus.walkSpeed;
            pStatus._grapplingSpeed = pStatus.grapplingSpeed;
            powerUpEffect.SetActive(false);
            posproTest.PowerUpEffectOff();
        }
    }

    //　ダッシュ攻撃のコンボカウント処理
    void CheckComboCount()
    {
        // Only a change fires the bonus, so a count that stays the same over several frames is
        // rewarded once.
        if (_comboCount != pStatus.comboCount)
        {
            MultiStrikeBuff();
        }
        _comboCount = pStatus.comboCount;
    }

    void MultiStrikeBuff()
    {
        // Count 1 shows the combo UI. Count 2 and above adds 10 sun power. Count 3 and above also
        // sets attack to 2. Example: with a maximum of 100 and 95 stored, count 2 raises it to
        // 105, plays the complete sound, and the clamp below brings it to 100.
        switch (pStatus.comboCount)
        {
            case 0:
                // During a power-up this return skips both the UI reset and the final clamp, and
                // the enhanced attack is kept.
                if (pState.isDuringPowerUp) { return; }
                pStatus._attackPower = pStatus.attackPower;
                pStatus.comboCountText.gameObject.SetActive(false);
                pStatus.comboText.SetActive(false);
                break;
            case 1:
                pStatus.comboCountText.gameObject.SetActive(true);
                pStatus.comboText.SetActive(true);
                break;
            case 2:
                if (pStatus._sunPower < pStatus.maxSunPower)
                {
                    pStatus._sunPower += 10f;
                    if (pStatus._sunPower >= pStatus.maxSunPower)
                    {
                        atomSource = soundMgr.GetCreatedPfCASource(nowPos, (int)SoundManager_01.SEType.SE_POWER_COMPLETE);
                        atomSource.Play();
                    }
                }
                break;
            case 3:
                pStatus._attackPower = 2;
                if (pStatus._sunPower < pStatus.maxSunPower)
                {
                    pStatus._sunPower += 10f;
                    if (pStatus._sunPower >= pStatus.maxSunPower)
                    {
                        atomSource = soundMgr.GetCreatedPfCASource(nowPos, (int)SoundManager_01.SEType.SE_POWER_COMPLETE);
                        atomSource.Play();
                    }
                }
                break;
            default:
                pStatus._attackPower = 2;
                if (pStatus._sunPower < pStatus.maxSunPower)
                {
                    pStatus._sunPower += 10f;
                    if (pStatus._sunPower >= pStatus.maxSunPower)
                    {
                        atomSource = soundMgr.GetCreatedPfCASource(nowPos, (int)SoundManager_01.SEType.SE_POWER_COMPLETE);
                        atomSource.Play();
                    }
                }
                break;
        }

        // Adding 10 can overshoot the maximum, so the value is capped here.
        if (pStatus._sunPower > pStatus.maxSunPower)
        {
            pStatus._sunPower = pStatus.maxSunPower;
        }
    }

    //　コンボカウントリセット
    void ResetComboCount()
    {
        // While the player is landed the count is set to zero every frame, so a combo only builds
        // between landings.
        if (pState.isLanding)
        {
            pStatus.comboCount = 0;
        }
    }

    //　強化・通常時の視野角制御
    void ChangeFOVforEnhance()
    {
        float FOV = freeLookCamera.m_Lens.FieldOfView;

        // FOV moves by changeFOVTime degrees per second and is clamped to the range between defFOV
        // and enhancedFOV. Example: going from 40 to 60 at 40 per second takes 0.5 s, and the
        // clamp stops it exactly at 60.
        if (pState.isDuringPowerUp && FOV != pStatus.enhancedFOV)
        {
            freeLookCamera.m_Lens.FieldOfView += changeFOVTime * Time.deltaTime;
            freeLookCamera.m_Lens.FieldOfView = Mathf.Clamp(freeLookCamera.m_Lens.FieldOfView, pStatus.defFOV, pStatus.enhancedFOV);
            Debug.Log("for Enhanced FOV");
        }

        if (pState.isDuringPowerUp == false && FOV != pStatus.defFOV)
        {
            freeLookCamera.m_Lens.FieldOfView -= changeFOVTime * Time.deltaTime;
            freeLookCamera.m_Lens.FieldOfView = Mathf.Clamp(freeLookCamera.m_Lens.FieldOfView, pStatus.defFOV, pStatus.enhancedFOV);
            Debug.Log("for Def FOV");
        }
    }
}
