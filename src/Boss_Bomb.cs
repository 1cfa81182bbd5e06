/*
 * A dropped bomb that lives 7.7 seconds. It is pushed downward when spawned. A coroutine then
 * plays a warning, freezes the bomb in place and ticks a countdown sound that speeds up. At the
 * end it opens a damage window and spawns an explosion effect with sound at each bomb point in
 * turn. The player takes damage once, on the first trigger-stay frame after the countdown ends.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Boss_Bomb : MonoBehaviour
{
    [SerializeField]
    private float fallPower;

    private bool canDamage;

    private GameObject Player;

    private PStatus pStatus;

    [SerializeField] private GameObject explosionEffect;

    [SerializeField] private SoundManager_01 soundMgr;
    private CriWare.CriAtomSource atomSource;

    [SerializeField] private GameObject flareCircle;

    [SerializeField] private GameObject[] bombs;
    [SerializeField] private float bombingInterval;

    private void Awake()
    {
        soundMgr = GameObject.Find("CRIAtom").GetComponent<SoundManager_01>();
    }
    void Start()
    {
        //一定時間で爆弾を消す
        Destroy(gameObject, 7.7f);

        StartCoroutine(Bomb());

        Player = GameObject.FindGameObjectWithTag("Player");
        pStatus = Player.GetComponent<PStatus>();

        //重力によって落下＆落下の速度を増加する
        GetComponent<Rigidbody>().AddForce(Vector3.down * fallPower, ForceMode.Impulse);
        canDamage = false;

        atomSource = soundMgr.GetCreatedPfCASource(transform.position, 47);
        atomSource.Play();
        flareCircle.SetActive(false);
    }

    void Update()
    {
        
    }

    private IEnumerator Bomb()
    {
        yield return new WaitForSeconds(2f);

        atomSource = soundMgr.GetCreatedPfCASource(transform.position, 48);
        atomSource.Play();
        flareCircle.SetActive(true);
        yield return new WaitForSeconds(0.5f);

        // From 2.5 s on the bomb is kinematic, so it stops falling where it is.
        gameObject.GetComponent<Rigidbody>().isKinematic = true;

        yield return new WaitForSeconds(1f);
        //連続再生なので特殊な処理しないとずれる。
        atomSource = soundMgr.GetCreatedPfCASource(transform.position, 49);
        atomSource.Play();
        yield return new WaitForSeconds(1f);
        atomSource = soundMgr.GetCreatedPfCASource(transform.position, 49);
        atomSource.Play();
        yield return new WaitForSeconds(0.4f);
        atomSource = soundMgr.GetCreatedPfCASource(transform.position, 49);
        atomSource.Play();
        yield return new WaitForSeconds(0.3f);
        atomSource = soundMgr.GetCreatedPfCASource(transform.position, 49);
        atomSource.Play();
        yield return new WaitForSeconds(0.3f);
        atomSource = soundMgr.GetCreatedPfCASource(transform.position, 49);
        atomSource.Play();
        yield return new WaitForSeconds(0.3f);
        atomSource = soundMgr.GetCreatedPfCASource(transform.position, 49);
        atomSource.Play();
        yield return new WaitForSeconds(0.3f);
        atomSource = soundMgr.GetCreatedPfCASource(transform.position, 49);
        atomSource.Play();
        yield return new WaitForSeconds(0.2f);
        atomSource = soundMgr.GetCreatedPfCASource(transform.position, 49);
        atomSource.Play();
        yield return new WaitForSeconds(0.2f);
        atomSource = soundMgr.GetCreatedPfCASource(transform.position, 49);
        atomSource.Play();
        yield return new WaitForSeconds(0.2f);
        atomSource = soundMgr.GetCreatedPfCASource(transform.position, 49);
        atomSource.Play();
        yield return new WaitForSeconds(0.2f);
        atomSource = soundMgr.GetCreatedPfCASource(transform.position, 49);
        atomSource.Play();


        // This is set only here, and OnTriggerStay clears it on the first hit, so each bomb deals
        // at most one Damage(3).
        canDamage = true;

        foreach(var bomb in bombs)
        {
            atomSource = soundMgr.GetCreatedPfCASource(bomb.transform.position, 50);
            atomSource.Play();
            Instantiate(explosionEffect, bomb.transform.position, Quaternion.identity);
            // The first explosion has no delay; each later one comes bombingInterval seconds after
            // the one before.
            yield return new WaitForSeconds(bombingInterval);
        }
    }

    private void OnTriggerStay(Collider other)
    {  
        if(other.gameObject.CompareTag("Player"))
        {
            if (canDamage)
            {
                canDamage = false;
                pStatus.Damage(3);
                Debug.Log("ダメージ");
            }
        }
    }
}
