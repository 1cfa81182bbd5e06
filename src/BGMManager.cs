/*
 * Plays a stage background cue picked by BGMID and offers two controls over it at runtime: a
 * two-second ramp of a named AISAC control, and a fade-out that ends in Stop. Awake fetches the
 * SoundManager_01 on the "CRIAtom" object so that Start can resolve the BGM cue sheet and cue name
 * before calling Play. Each AISAC key has at most one running ramp. A new ramp for a key stops the
 * old one and carries on from the value stored for that key.
 */
using CriWare;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class BGMManager : MonoBehaviour
{
    [SerializeField] public int BGMID;
    [SerializeField] public CriAtomSource atomBGMSource;
    /// <summary>
    /// Holds the value last sent for each AISAC key. Only "Battle" and "Fly" exist, so any other
    /// key throws KeyNotFoundException in ChangeAisac.
    /// </summary>
    private Dictionary<string, float> stageAisac = new Dictionary<string, float>
    {
        {"Battle", 0.0f },
        {"Fly", 0.0f }
    };

    private Dictionary<string, Coroutine> changeAisacCoroutine = new Dictionary<string, Coroutine>
    {
        {"Battle", null},
        {"Fly", null}
    };
    private SoundManager_01 soundMgr;
    private CriAtomExPlayer player;

    void Awake()
    {
        soundMgr = GameObject.Find("CRIAtom").GetComponent<SoundManager_01>();
    }

    // Start is called before the first frame update
    void Start()
    {
        atomBGMSource.cueSheet = soundMgr.GetCueSheetsName(SoundManager_01.SoundType.BGM);
        atomBGMSource.cueName = soundMgr.GetCueName(SoundManager_01.SoundType.BGM, BGMID);
        atomBGMSource.Play();
    }

    void FixedUpdate()
    {

    }

    public void ChangeAisac(string key,float startValue, float finValue)
    {
        try
        {
            // On the first ramp for a key the stored coroutine is still null, and the catch lets
            // that case fall through to starting a new one.
            StopCoroutine(changeAisacCoroutine[key]);
        }
        catch (System.NullReferenceException)
        {

        }
        changeAisacCoroutine[key] = StartCoroutine(LoopCoroutine(key, startValue, finValue));

    }

    private IEnumerator LoopCoroutine(string key,float startValue, float finValue)
    {
        float time = 2.0f;
        // Two seconds at 0.02 s per tick is 100 ticks, so a ramp from 0 to 1 steps by 0.01.
        // startValue only sets the step size; stepping begins from stageAisac[key].
        float changeVolume = (finValue - startValue) / (time / 0.02f);
        do
        {
            yield return new WaitForSecondsRealtime(0.02f);
            stageAisac[key] += changeVolume;
            atomBGMSource.SetAisacControl(key, stageAisac[key]);

        }
        while (System.Math.Abs(stageAisac[key] - finValue) > System.Math.Abs(changeVolume)) ;
        // Once the value is within one step of finValue, one more tick passes and then the value
        // snaps to finValue exactly. Realtime waits keep the ramp running while timeScale is 0.
        yield return new WaitForSecondsRealtime(0.02f);
        stageAisac[key] = finValue;
        atomBGMSource.SetAisacControl(key, stageAisac[key]);
    }

    public void BGMFadeOutStart()
     {
        StartCoroutine(BGMFadeOut());
    }

    private IEnumerator BGMFadeOut()
    {
        while (true)
        {
            // Volume drops by 0.02 every 0.02 s of scaled time, so from 1.0 the track stops after
            // about one second and freezes while paused.
            atomBGMSource.volume -= 0.02f;
            if (atomBGMSource.volume <= 0.0f)
            {
                atomBGMSource.Stop();
                break;
            }
            yield return new WaitForSeconds(0.02f);
        }
    }

    private IEnumerator DelayCoroutine(float delayTime, System.Action action)
    {
        yield return new WaitForSeconds(delayTime);
        action?.Invoke();
    }
}
