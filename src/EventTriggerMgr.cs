/*
 * Tracks which listed trigger objects the player has touched and how many listed enemies still
 * exist. EventConditionMgr reads triggerObjActive and enemyNum, while EventBase sets and clears
 * entries through CheckTriggerObj and TriggerObjInit.
 */
using System.Collections.Generic;
using UnityEngine;

public class EventTriggerMgr : MonoBehaviour
{
    [SerializeField] private List<GameObject> enemyList;
    [SerializeField] private GameObject[] triggerObjList;
    [SerializeField] public bool[] triggerObjActive;
    // “G‚Ì”
    [SerializeField] public int enemyNum;
    [SerializeField] private int triggerObjNum;

    // Start is called before the first frame update
    void Start()
    {
        enemyNum = enemyList.Count;
        triggerObjNum = triggerObjList.Length;

        // bool”z—ñ‰Šú‰»
        triggerObjActive = new bool[triggerObjNum];

        // ‘S‚Äfalse‚É
        for (int i = 0; i < triggerObjNum; i++)
        {
            triggerObjActive[i] = false;
        }
    }

    // Update is called once per frame
    void Update()
    {
        EnemyListUpdate();
    }

    private void EnemyListUpdate()
    {
        for (int i = 0; i < enemyNum; i++)
        {
            // Destroyed enemies compare equal to null in Unity, so they are dropped and the count
            // shrinks.
            if (enemyList[i] == null)
            {
                enemyList.RemoveAt(i);
                enemyNum--;
            }

        }
    }


    public void CheckTriggerObj(GameObject obj)
    {
        for (int i = 0; i < triggerObjNum; i++)
        {
            // Matching is by object identity; an object that is not in triggerObjList is ignored.
            if (triggerObjList[i] == obj)
            {
                triggerObjActive[i] = true;
            }
        }
    }

    public void TriggerObjInit(GameObject obj)
    {
        for (int i = 0; i < triggerObjNum; i++)
        {
            if (triggerObjList[i] == obj)
            {
                // Clears only this object's flag; other trigger objects keep their state.
                triggerObjActive[i] = false;
            }
        }
    }
}
