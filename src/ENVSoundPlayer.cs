using UnityEngine;

public class ENVSoundPlayer : MonoBehaviour
{
    [SerializeField] private GameObject pinos;

    private SoundManager_01 soundMgr;
    private CriWare.CriAtomSource atomSource;
    private void Awake()
    {
        // Needs objects named "CRIAtom" and tagged "Player" in the scene. Awake overwrites the
        // inspector value of pinos.
        soundMgr = GameObject.Find("CRIAtom").GetComponent<SoundManager_01>();
        pinos = GameObject.FindWithTag("Player");
    }
    // Start is called before the first frame update
    void Start()
    {
        // Cue 10 is attached under the player, so the sound follows them.
        atomSource = soundMgr.GetCreatedPfCASourceWithParent(pinos.transform.position, pinos, 10);

        atomSource.Play();
    }

    // Update is called once per frame
    void Update()
    {
    }

}
