/*
 * On each activation, creates a sound source at the player's position through the CRIAtom sound
 * manager and plays it 0.8 seconds later. OnDisable clears the edge flag so the next enable counts
 * as a new activation.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class GrowTreeSoundPlayer : MonoBehaviour
{
    [SerializeField] private SoundManager_01 soundMgr;

    
    private CriWare.CriAtomSource atomSource;

    GameObject player;

    private bool nowActive;
    private bool beforActive;

    private void Awake()
    {
        soundMgr = GameObject.Find("CRIAtom").GetComponent<SoundManager_01>();

        player = GameObject.FindGameObjectWithTag("Player").transform.gameObject;
    }

    // Update does not run while inactive, so the edge is reset here for the next activation.
    private void OnDisable()
    {
        beforActive = false;
    }

    // Update is called once per frame
    void Update()
    {
        nowActive = this.gameObject.activeSelf;

        if(!beforActive && nowActive)
        {
            // The position is read when the object activates, so the sound is placed where the
            // player stood then.
            Vector3 pos = player.transform.position;

            atomSource = soundMgr.GetCreatedPfCASource(pos, 14);


            
            // Unity stops this object's coroutines when it is deactivated, so disabling it within
            // 0.8 seconds cancels the playback.
            StartCoroutine(DelayCoroutine(0.8f, ()=>
            {
                atomSource.Play();
            }));
        }
        beforActive = nowActive;
    }

    IEnumerator DelayCoroutine(float delayTime, System.Action action)
    {
        yield return new WaitForSeconds(delayTime);

        if(action != null)
        {
            action();
        }
    }
}
