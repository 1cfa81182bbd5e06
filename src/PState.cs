/*
 * Holds the player's shared state flags, which the movement, grapple and status components read
 * and write. Each frame it clears the cloud-return flag once the player is back at or above y 0.
 * It also sets the ground and one-frame landing flags from a short downward sphere cast, and
 * switches the battle music by distance to enemies.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;

public class PState : MonoBehaviour
{
    //bool変数

    private Vector3 nowPos;

    public bool isGrounded;
    public bool isLanding;
    public bool canMove;
    public bool canClimbing;
    public bool canAttack;
    public bool isDuringPowerUp;
    public bool isDuringGrapple;
    public bool isDuringBattle;
    public bool isDuringCloudReturn;
    public bool isCollisionOther;
    public bool isAlive;

    //ボス戦かどうかの判定
    public bool isBoss;

    /// <summary>
    /// Collected once in Awake, so only objects tagged Enemy at that moment are tracked; dist holds
    /// one distance per entry.
    /// </summary>
    public GameObject[] enemies;
    public float[] dist;

    private SoundManager_01 soundMgr;
    private CriWare.CriAtomSource atomSource;
    public BGMManager bgmMgr;

    private void Awake()
    {
        soundMgr = GameObject.Find("CRIAtom").GetComponent<SoundManager_01>();
        bgmMgr = GameObject.Find("BGMManager").GetComponent<BGMManager>();

        enemies = GameObject.FindGameObjectsWithTag("Enemy");
        dist = new float[enemies.Length];
    }

    private void Start()
    {
        canMove = true;
        isGrounded = false;
        isLanding = false;
        canClimbing = false;
        isDuringGrapple = false;
        isCollisionOther = false;
        isDuringPowerUp = false;
        isDuringCloudReturn = false;

        isAlive = true;

        //ボス戦用
        if (SceneManager.GetActiveScene().name == "FinalStage" || SceneManager.GetActiveScene().name == "English_FinalStage")
        {
            isBoss = true;
        }
        else
        {
            isBoss = false;
        }

    }


    private void Update()
    {
        nowPos = transform.position;

        if (isDuringCloudReturn)
        {
            if(nowPos.y >= 0f)
            {
                isDuringCloudReturn = false;
            }
        }
        


        CheckGround();
        for(int i = 0; i < enemies.Length; i++)
        {
            // A destroyed enemy throws on transform access; 1000 keeps it well outside the 40 unit
            // range.
            try
            {
                dist[i] = (enemies[i].transform.position - nowPos).magnitude;
            }
            catch(MissingReferenceException)
            {
                dist[i] = 1000;
            }
            catch(NullReferenceException)
            {
                dist[i] = 1000;
            }

            
        }

        foreach(var item in dist)
        {
            // Any enemy within 40 units starts battle, fading the Battle AISAC in once, and
            // returns at once; battle ends only when none is near.
            if(item <= 40.0f)
            {
                if (isDuringBattle == false)
                {
                    isDuringBattle = true;
                    bgmMgr.ChangeAisac("Battle", 0.0f, 1.0f);
                }
                return;
            }
        }
        if (isDuringBattle == true)
        {
            isDuringBattle = false;
            bgmMgr.ChangeAisac("Battle", 1.0f, 0.0f);
        }
    }

    

    
    //地面に見立てた雲にあたっているか確認
    private void CheckGround()
    {
        RaycastHit hit;

        // A 0.3 radius sphere swept from 1 unit above the position down 1 unit, so it finds ground
        // near the feet.
        if (!Physics.SphereCast(new Ray(nowPos + Vector3.up, Vector3.down), 0.3f, out hit, 1f))
        {
            isGrounded = false;
            isLanding = false;
            return;
        }

        // 直前はfalseだったら着地した瞬間にする
        if (!isGrounded)
        {
            isGrounded = true;
            isLanding = true;
            atomSource = soundMgr.GetCreatedPfCASource(nowPos, 6);
            atomSource.Play();
            // The Fly AISAC fades out only if the player is still grounded 0.5 s after landing, so
            // a quick bounce keeps it.
            StartCoroutine(DelayCoroutine(0.5f,() =>
            {
                if(isGrounded)
                {
                    bgmMgr.ChangeAisac("Fly", 1.0f, 0.0f);
                }
            }));
        }
        else if (isLanding)
        {
            isLanding = false;
        }
    }


    private IEnumerator DelayCoroutine(float delayTime, Action action)
    {
        yield return new WaitForSeconds(delayTime);
        action?.Invoke();
    }
}
