/*
 * Turns mouse movement into rotation of a Cinemachine FreeLook camera, with a UI slider setting
 * the sensitivity. Update samples the mouse axes as rates. FixedUpdate copies the slider into
 * sensitivity and the label, then adds the rates to the camera's axis values. Sensitivity starts
 * from a SettingManager object when one exists, otherwise at 5, and slider changes are written
 * back to it.
 */
using Cinemachine;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class CameraScript : MonoBehaviour
{
    [SerializeField]
    private CinemachineVirtualCamera virtualCamera;

    [SerializeField]
    private CinemachineFreeLook freeLookCamera;

    private CinemachineOrbitalTransposer orbitalTransposer;

    [SerializeField]
    private Slider sensiSlider;

    [SerializeField]
    private TextMeshProUGUI sensiText;

    [SerializeField]
    public float sensitivity;
    private float x;
    private float y;

    [SerializeField]
    private SoundManager_01 soundMgr;

    private CriWare.CriAtomSource atomSource;

    private SettingManager settingMgr;

    [SerializeField]
    private bool existsSettingMgr;

    private void Awake()
    {
        soundMgr = GameObject.Find("CRIAtom").GetComponent<SoundManager_01>();
    }
    private void Start()
    {
        orbitalTransposer  = virtualCamera.GetComponentInChildren<CinemachineOrbitalTransposer>();
        existsSettingMgr = false;
        // GameObject.Find returns null when no SettingManager exists. The GetComponent call then
        // throws, and the catch falls back to 5.
        try{
            settingMgr = GameObject.Find("SettingManager").GetComponent<SettingManager>();
            Debug.Log(settingMgr.sensitivity);
            sensitivity = settingMgr.sensitivity;
            sensiSlider.value = settingMgr.sensitivity;
        }catch(System.NullReferenceException){
            sensitivity = 5;
            sensiSlider.value = sensitivity;
        }
        // Lets SetAdjustSensitive skip the write-back when there is no manager.
        if(settingMgr != null) existsSettingMgr = true;
    }

    private void Update()
    {
        // A zero deltaTime is skipped to avoid dividing by it, and x and y keep their last values.
        if(Time.deltaTime == 0)
        {
            return;
        }
        // Dividing by deltaTime turns the per-frame delta into a rate. An axis reading of 2 at
        // 0.016 s gives 2 × 0.005 / 0.016 = 0.625.
        x = Input.GetAxis("Mouse X") * 0.005f / Time.deltaTime;
        y = Input.GetAxis("Mouse Y") * 0.005f / Time.deltaTime;
    }

    private void FixedUpdate()
    {
        // カメラ視点
        SetAdjustSensitive();
        ViewPoint();
    }

    public void ResetSlider()
    {
        Vector3 cPos = Camera.main.transform.position;
        atomSource = soundMgr.GetCreatedPfCASource(cPos, 0);
        atomSource.Play();
        // Same value as the fallback in Start.
        sensiSlider.value = 5;
        SetAdjustSensitive();
    }

    public void SetAdjustSensitive()
    {
        sensitivity = sensiSlider.value;
        sensiText.text = sensitivity.ToString("F2");
        if(!existsSettingMgr) return;
        settingMgr.sensitivity = sensiSlider.value;
    }

    private void ViewPoint()
    {
        // マウスの速度からカメラを回転させる
        freeLookCamera.m_XAxis.Value += x * sensitivity;
        // Y gets one fortieth of the sensitivity and is negated. At 5, X adds x × 5 while Y adds
        // −y × 0.125.
        freeLookCamera.m_YAxis.Value += -y * (sensitivity / 40);
    }
}
