/*
 * Each frame turns conditions into event flags: an enemyNum entry sets event y active when the
 * remaining enemy count equals x, and an ObjNum entry does so when trigger object x is flagged.
 */
using UnityEngine;

public class EventConditionMgr : MonoBehaviour
{
    [SerializeField] private EventTriggerMgr triggerMgr;
    [SerializeField] private EventActivater eventActivater;

    [SerializeField] [Tooltip("X=敵の数、Y=イベントID")] private Vector2Int[] enemyNum;
    [SerializeField] [Tooltip("X=OBJNum、Y=イベントID")] private Vector2Int[] ObjNum;

    // Start is called before the first frame update
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {
        for (int i = 0; i < enemyNum.Length; i++)
        {
            if (enemyNum[i].x == triggerMgr.enemyNum)
            {
                // Flags are only set here, never cleared, so a condition that still holds sets its
                // flag again on the next frame after a reset.
                eventActivater.isEventActive[enemyNum[i].y] = true;
            }
        }

        for (int j = 0; j < triggerMgr.triggerObjActive.Length; j++)
        {
            for (int k = 0; k < ObjNum.Length; k++)
            {
                if (triggerMgr.triggerObjActive[j] && ObjNum[k].x == j)
                {
                    eventActivater.isEventActive[ObjNum[k].y] = true;
                }
            }
        }
    }
}
