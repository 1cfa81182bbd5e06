/*
 * Trigger on a tree that the boss uses. A Player entering gives the boss this tree's position and
 * the tackle-area object. A Bomb entering starts a timed fall-and-rise animation with a sound, and
 * isBomb stops a second bomb from restarting that sequence until it ends.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class BossTree : MonoBehaviour
{
    [SerializeField] private GameObject boss;
    [SerializeField] private Animator bossTreeAnim;
    [SerializeField] private GameObject bossTackleArea;
    private Boss_Enemy bossScript;
    private bool isBomb;

    [SerializeField] private SoundManager_01 soundMgr;
    private CriWare.CriAtomSource atomSource;

    private void Awake()
    {
        // Looked up by name in Awake, which replaces any value set in the inspector. The scene
        // needs an object named CRIAtom that has a SoundManager_01.
        soundMgr = GameObject.Find("CRIAtom").GetComponent<SoundManager_01>();
    }

    // Start is called before the first frame update
    void Start()
    {
        bossScript = boss.GetComponent<Boss_Enemy>();
        bossTackleArea.SetActive(false);
        isBomb = false;
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    private void OnTriggerEnter(Collider other)
    {
        if (other.gameObject.CompareTag("Player"))
        {
            bossScript.pinosTreePos = gameObject.transform.position;

            bossScript.bossTackleAreaEffect = bossTackleArea;
        }

        if(other.gameObject.CompareTag("Bomb") && !isBomb) 
        {
            isBomb = true;
            StartCoroutine(Bomb());
        }

    }

    private void OnCollisionEnter(Collision collision)
    {
        
    }

    /// <summary>
    /// Takes 13 s in all: a 6 s wait, then DownTree is on for 5 s with the sound, then UpTree is on
    /// for 2 s before both are cleared and isBomb lets another bomb in.
    /// </summary>
    private IEnumerator Bomb()
    {
        yield return new WaitForSeconds(6f);

        bossTreeAnim.SetBool("DownTree", true);
        atomSource = soundMgr.GetCreatedPfCASource(transform.position + Vector3.up * 55, 42);
        atomSource.Play();
        yield return new WaitForSeconds(5f);

        bossTreeAnim.SetBool("UpTree", true);
        bossTreeAnim.SetBool("DownTree", false);
        yield return new WaitForSeconds(2f);

        bossTreeAnim.SetBool("UpTree", false);

        isBomb = false;
    }
}
