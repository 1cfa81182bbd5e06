/*
 * Holds the CRI Atom source that SoundManager_01 sets up on each sound object it spawns.
 */
using UnityEngine;

public class AudioSourcePrefab : MonoBehaviour
{
    public CriWare.CriAtomSource source;
    void Start()
    {
    }

    void Update()
    {
    }

}
