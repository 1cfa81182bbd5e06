/*
 * On Start it plays one cue at the spawn point and another parented to itself, so that sound
 * travels with it. On entering a trigger with a Player-tagged object, it deals 2 damage through
 * PStatus, spawns an explosion with a sound, and destroys itself.
 */
using UnityEngine;

public class Boss_Missile : MonoBehaviour
{
    [SerializeField]
    private GameObject explosionEffect;

    private GameObject player;

    private PStatus pStatus;

    [SerializeField]
    private SoundManager_01 soundMgr;

    private CriWare.CriAtomSource atomSource;

    private void Awake()
    {
        soundMgr = GameObject.Find("CRIAtom").GetComponent<SoundManager_01>();
    }

    void Start()
    {
        // The player is found by tag once, and its PStatus is cached for the hit.
        player = GameObject.FindGameObjectWithTag("Player");
        pStatus = player.GetComponent<PStatus>();
        atomSource = soundMgr.GetCreatedPfCASource(transform.position, 43);
        atomSource.Play();
        // atomSource is reused: it first holds the launch cue, then this moving cue.
        atomSource = soundMgr.GetCreatedPfCASourceWithParent(transform.position, gameObject, 44);
        atomSource.Play();
    }

    void Update()
    {
        
    }

    private void OnTriggerEnter(Collider other)
    {
        if(other.gameObject.CompareTag("Player"))
        {
            pStatus.Damage(2);
            Instantiate(explosionEffect, transform.position, Quaternion.identity);
            atomSource = soundMgr.GetCreatedPfCASource(transform.position, 45);
            atomSource.Play();
            Destroy(this.gameObject);
        }

    }
}
