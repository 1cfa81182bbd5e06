/*
 * Persistent CRI Atom sound manager: the first instance survives scene loads and later copies
 * destroy themselves. On enable it caches cue info from cue sheet 0 (BGM) and cue sheet 1 (SFX).
 * It spawns prefab objects whose source is set to an SFX cue by id and that destroy themselves
 * after the waveform's length. Callers then call Play on the returned source.
 */
using UnityEngine;

public class SoundManager_01 : MonoBehaviour
{
    public static SoundManager_01 instance;

    public enum SoundType
    {
        /// <summary>
        /// The values are also indexes into cueSheets, so this order must match the order of the
        /// atom's cue sheets.
        /// </summary>
        BGM,
        SFX,     
    }

    /// <summary>
    /// SFX cue ids of the sounds that scripts play by name.
    /// </summary>
    public enum SEType
    {
        SE_PASS_LOOP = 1,
        SE_CLOUD_TOUCHED = 2,
        SE_POWER_UP = 3,
        SE_POWER_COMPLETE = 9,
        SE_CC = 11,
        SE_ATTACKED = 12,
        SE_PAUSE = 13,
        SE_DAMAGED = 15,
        SE_UNPAUSE = 16,
        SE_PAUSE_T = 17,
        SE_PASS = 18,
        SE_PAUSE_F = 20,
    }
    public CriWare.CriAtom atom;
    public GameObject audioSourcePrefab_object;

    private CriWare.CriAtomCueSheet[] cueSheets;
    private CriWare.CriAtomEx.CueInfo[] cueBGMInfoList; //Cueの情報リスト
    private CriWare.CriAtomEx.CueInfo[] cueSFXInfoList; //Cueの情報リスト


    void Awake()
    {
        if (instance == null)
        {
            instance = this;
            DontDestroyOnLoad(gameObject);
        }
        else
        {
            Destroy(gameObject);
        }

        // Clearing the caches lets OnEnable, which runs after Awake, fill them from the atom's
        // sheets.
        cueSheets = null;
        cueBGMInfoList = null;
        cueSFXInfoList = null;
    }

    void OnEnable()
    {
        if (cueSheets == null)
        {
            cueSheets = atom.cueSheets;
        }
        if (cueBGMInfoList == null)
        {
            // The atom needs at least two cue sheets, or the index [1] below throws.
            cueBGMInfoList = cueSheets[0].acb.GetCueInfoList();
        }
        if (cueSFXInfoList == null)
        {
            cueSFXInfoList = cueSheets[1].acb.GetCueInfoList();
        }
    }

    void Start()
    {

    }
    void Update()
    {

    }

    /// <summary>
    /// cue_id is used directly as a position in cueSFXInfoList, and a value out of range throws.
    /// </summary>
    public CriWare.CriAtomSource GetCreatedPfCASource(Vector3 position, int cue_id)
    {
        GameObject asObj = Instantiate(audioSourcePrefab_object, position, Quaternion.identity);
        AudioSourcePrefab asPrefab = asObj.GetComponent<AudioSourcePrefab>();

        asObj.transform.parent = this.transform;
        asPrefab.source.cueSheet = cueSheets[1].name;
        asPrefab.source.cueName = cueSFXInfoList[cue_id].name;
        // A length of zero or less skips the timed destroy, so the spawned object stays in place.
        var destroySec = cueSFXInfoList[cue_id].length;
        if(destroySec > 0f)
        {
            CriWare.CriAtomEx.WaveformInfo WaveformInfo = new CriWare.CriAtomEx.WaveformInfo();
            cueSheets[1].acb.GetWaveFormInfo(asPrefab.source.cueName, out WaveformInfo);
            // Example: 96000 samples at 48000 Hz gives 2 s, so the object is destroyed 2.1 s after
            // it spawns, counted from spawn and not from Play.
            destroySec = (float)WaveformInfo.numSamples / WaveformInfo.samplingRate;
            Destroy(asObj, destroySec + 0.1f);
        }
        return asPrefab.source;
    }

    /// <summary>
    /// Works the same as GetCreatedPfCASource but parents the object to the given one, so the sound
    /// follows it and is destroyed along with it.
    /// </summary>
    public CriWare.CriAtomSource GetCreatedPfCASourceWithParent(Vector3 position, GameObject parent,int cue_id)
    {
        GameObject asObj = Instantiate(audioSourcePrefab_object, position, Quaternion.identity);
        AudioSourcePrefab asPrefab = asObj.GetComponent<AudioSourcePrefab>();

        asObj.transform.parent = parent.transform;
        asPrefab.source.cueSheet = cueSheets[1].name;
        asPrefab.source.cueName = cueSFXInfoList[cue_id].name;
        var destroySec = cueSFXInfoList[cue_id].length;
        if (destroySec > 0f)
        {
            CriWare.CriAtomEx.WaveformInfo WaveformInfo = new CriWare.CriAtomEx.WaveformInfo();
            cueSheets[1].acb.GetWaveFormInfo(asPrefab.source.cueName, out WaveformInfo);
            destroySec = (float)WaveformInfo.numSamples / WaveformInfo.samplingRate;
            Destroy(asObj, destroySec + 0.1f);
        }
        return asPrefab.source;
    }

    public string GetCueSheetsName(SoundType soundType)
    {
        return cueSheets[(int)soundType].name;
    }

    public string GetCueName(SoundType soundType,int cue_id)
    {
        switch (soundType)
        {
            case SoundType.BGM:
                {
                    return cueBGMInfoList[cue_id].name; 
                }
            default:
                {
                    return cueSFXInfoList[cue_id].name;
                }
        }
    }

}
