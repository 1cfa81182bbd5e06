using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// When this object becomes active, plays cue 33 at the goal camera's position after 0.8 s.
/// </summary>
public class GrowTree2SoundPlayer : MonoBehaviour
{
    [SerializeField] private SoundManager_01 soundMgr;
    [SerializeField] private GameObject goalCamera;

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
        // Update runs only while the object is active; OnDisable clears beforActive, so the edge
        // is found again after each re-enable.
        nowActive = this.gameObject.activeSelf;

        if (!beforActive && nowActive)
        {
            Vector3 pos = goalCamera.transform.position;

            // The position is taken once when created, and the sound does not follow the camera.
            atomSource = soundMgr.GetCreatedPfCASource(pos, 33);


            StartCoroutine(DelayCoroutine(0.8f, () =>
            {
                // If the object is turned off within 0.8 s, the coroutine stops and the sound
                // never plays.
                atomSource.Play();
            }));
        }
        beforActive = nowActive;
    }

    IEnumerator DelayCoroutine(float delayTime, System.Action action)
    {
        yield return new WaitForSeconds(delayTime);

        if (action != null)
        {
            action();
        }
    }

}
