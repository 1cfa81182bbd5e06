using UnityEngine;

public class GoalArea : MonoBehaviour
{
    [SerializeField] private GameObject pinos;
    [SerializeField] private ScenesManager scenesMgr;
    [SerializeField] private int nextSceneNum;
    [SerializeField] private bool isGoNext;
    private void Awake()
    {
        
    }


    // Start is called before the first frame update
    void Start()
    {
        // Needs an object named "SceneManager". This overwrites the inspector value.
        scenesMgr = GameObject.Find("SceneManager").GetComponent<ScenesManager>();
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    private void OnTriggerEnter(Collider other)
    {
        // The goal does nothing until isGoNext is set.
        if (!isGoNext) return;

        // Compares against the inspector pinos, not the tag.
        if(other.gameObject == pinos)
        {
            scenesMgr.SceneLoading(nextSceneNum);
        }
    }
}
