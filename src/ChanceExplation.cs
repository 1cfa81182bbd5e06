/*
 * Handles the one-time moment when the enemy starts attacking. The first collider tagged "Boss" to
 * enter the trigger shows the chance text and raises vCamera to priority 100 so Cinemachine cuts
 * to it. The next Update schedules two things: the text hides after ExplationTime, and after
 * ChangeTime the camera drops back and the "?" UI appears. Pressing LeftShift hides the "?".
 */
using Cinemachine;
using UnityEngine;

// 敵が攻撃し始めるイベント
public class ChanceExplation : MonoBehaviour
{
    [SerializeField] float ExplationTime;
    public GameObject Explation_Chance;
    bool explation2;                        // 敵が攻撃し始めるセリフ　表示開始判定用
    public GameObject Explation_EX;             // "?" UI
    [SerializeField] float ChangeTime;          // カメラ位置変更　発生タイミング調整
    public CinemachineVirtualCamera vCamera;    // 使用カメラ
    int BossAttack;                             // 敵が攻撃し始めるイベント　実行判定用（1回のみ実行できる）

    void Start()
    {
        explation2 = false;
        Explation_Chance.SetActive(false);
        Explation_EX.SetActive(false);
    }

    void Update()
    {
        if (explation2)
        {
            // The flag is cleared at once so that each trigger schedules the two Invokes only
            // once.
            explation2 = false;
            Invoke("Explationtime", ExplationTime);
            Invoke("CamChangetime", ChangeTime);
        }
        if (Input.GetKeyDown(KeyCode.LeftShift))
        {
            Explation_EX.SetActive(false);
        }
    }
    private void OnTriggerEnter(Collider other)
    {
        if (BossAttack == 0 && other.gameObject.tag == "Boss")
        {
            explation2 = true;
            Explation_Chance.SetActive(true);
            vCamera.Priority = 100;
            // BossAttack is never reset here, so the event cannot fire a second time.
            BossAttack = 1;
        }
    }
    void Explationtime()
    {
        Explation_Chance.SetActive(false);
    }
    void CamChangetime()
    {
        explation2 = false;
        vCamera.Priority = 1;
        Explation_EX.SetActive(true);
    }
}
