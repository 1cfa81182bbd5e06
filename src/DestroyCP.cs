/*
 * Runs a plain checkpoint that clears as soon as the player touches it. The component stays only
 * on objects tagged "CheckPoint". On player contact it removes itself and every earlier entry from
 * the CheckPoint list. It sets isUpdate so the arrow moves to the next target, then destroys its
 * GameObject.
 */
using UnityEngine;

public class DestroyCP : MonoBehaviour
{
    private bool Judge = false;
    [SerializeField] private CheckPoint checkPoints;
    private TextMesh TM;
    //　転送先
    private Transform tf;
    private SpriteRenderer sp;
    private GameObject player;

    public bool GetJudge()
    {
        return Judge;
    }

    private void Awake()
    {
        if (!this.gameObject.CompareTag("CheckPoint"))
        {
            // Removes only this component, not the GameObject it sits on.
            Destroy(this);
        }
    }
    // Start is called before the first frame update
    void Start()
    {
        tf = GetComponentInChildren<Transform>();
        sp = GetComponentInChildren<SpriteRenderer>();
        player = GameObject.FindGameObjectWithTag("Player");

    }

    // Update is called once per frame
    void Update()
    {
       
    }


    private void OnTriggerEnter(Collider other)
    {
        if (other.gameObject.CompareTag("Player"))
        {
            checkPoints.DeleteList(this.gameObject);
            checkPoints.isUpdate = true;
            // The trigger can fire again during the 0.1 s delay. DeleteList then finds no entry
            // and returns, so the list is not cut twice.
            Destroy(this.gameObject, 0.1f);
        }
    }
    private void ReSize()
    {

        if (TM.characterSize == 1.5f) return;
        if (TM.characterSize > 1.5f)
        {
            TM.characterSize -= 0.5f * Time.unscaledDeltaTime;
        }
        else if (TM.characterSize < 1.5f)
        {
            TM.characterSize = 1.5f;
        }
    }

    // 方向設定
    private void Rotation()
    {
        Debug.Log(tf.name);
        // プレイヤーから見た転送先までの方向
        Vector3 dir = tf.position - player.transform.position;
        //　転送先の位置を決める
        tf.rotation = Quaternion.LookRotation(dir.normalized, Vector3.forward);

    }
}
