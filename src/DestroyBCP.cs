/*
 * Runs a battle checkpoint, which counts as cleared only after the player has entered it and its
 * listed enemies are gone. Entering sets getCheck and hides the "Target" object and this
 * checkpoint's first child. Each frame, destroyed enemies are pruned while the player is within
 * 100 units. Once the list is empty, the checkpoint advances the CheckPoint list, flags isUpdate,
 * shows both objects again and destroys itself.
 */
using System.Collections.Generic;
using UnityEngine;

public class DestroyBCP : MonoBehaviour
{
    private bool judge = false;
    [SerializeField] private CheckPoint checkPoints;
    private TextMesh TM;
    //　転送先
    private Transform tf;
    private GameObject player;
    public List<GameObject> enemys;
    private bool getCheck;

    private GameObject target;
    private GameObject point;

    public bool GetJudge()
    {
        return judge;
    }

    private void Awake()
    {
        if (!this.gameObject.CompareTag("CheckPointBattle"))
        {
            // Removes only this component, so objects without the "CheckPointBattle" tag keep
            // their other behaviour.
            Destroy(this);
        }
    }
    // Start is called before the first frame update
    void Start()
    {
        tf = GetComponentInChildren<Transform>();
        player = GameObject.FindGameObjectWithTag("Player");
        target = GameObject.FindGameObjectWithTag("Target");
        // Start needs at least one child, or GetChild(0) throws.
        point = gameObject.transform.GetChild(0).gameObject;
        getCheck = false;

    }

    // Update is called once per frame
    void Update()
    {
        DestroyThisBCP();

        CheckAndDeleatMissingObject();
    }


    private void OnTriggerEnter(Collider other)
    {
        if (other.gameObject.CompareTag("Player") )
        {
            if (!getCheck)
            {
                getCheck = true;
            }
            target.SetActive(false);
            point.SetActive(false);
        }
    }

    private void DestroyThisBCP()
    {
        if(getCheck)
        {
            // A null list counts as empty, just as a list with no entries does.
            if (!(enemys?.Count > 0))
            {
                checkPoints.DeleteList(this.gameObject);
                checkPoints.isUpdate = true;
                target.SetActive(true);
                point.SetActive(true);
                // This check runs every frame until destruction lands 0.1 s later. Later calls to
                // DeleteList find no entry and return early.
                Destroy(this.gameObject, 0.1f);
            }
        }
    }

    private void CheckAndDeleatMissingObject()
    {
        var distance = Vector3.Distance(this.gameObject.transform.position, player.transform.position);
        // Beyond 100 units the list is left as it is, so an enemy destroyed far away is only
        // removed once the player comes closer.
        if (distance > 100)
        {
            return;
        }
        else if (distance <= 100)
        {
            // Walking backwards lets RemoveAt shift later items without skipping any index.
            for (int i = enemys.Count - 1; i > -1; i--)
            {
                // Unity's overloaded == reports destroyed GameObjects as null, which is how
                // defeated enemies are detected.
                if (enemys[i] == null)
                {
                    enemys.RemoveAt(i);
                }
            }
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
