/*
 * Holds one active flag and one handled flag per event object. Each frame, an event flagged active
 * but not yet handled has SetActive(true) called on every IEvent component of its object, then is
 * marked handled so this happens once. EventBoolInit clears the active flag and, for
 * re-triggerable events, the handled flag too.
 */
using UnityEngine;

public class EventActivater : MonoBehaviour
{
    [SerializeField] private GameObject[] eventObjList;
    // ƒCƒxƒ“ƒg”
    private int eventNum;
    // ƒCƒxƒ“ƒgî•ñ
    [SerializeField] public bool[] isEventActive;
    [SerializeField] private bool[] hasEndedEvent;
    // Œ»Ý‚Ìó‘ÔÝ’è
    [SerializeField] public int initNum;
    [SerializeField] private bool isEventInit;

    // Start is called before the first frame update
    void Start()
    {
        eventNum = eventObjList.Length;

        isEventActive = new bool[eventNum];
        hasEndedEvent = new bool[eventNum];

        isEventInit = false;

        // ‘S‚ÄfalseÝ’è
        for (int i = 0; i < eventNum; i++)
        {
            isEventActive[i] = false;
        }
    }

    // Update is called once per frame
    void Update()
    {
        for (int i = 0; i < eventNum; i++)
        {
            // Because hasEndedEvent stays true, a flag that is set again has no effect until
            // EventBoolInit clears hasEndedEvent.
            if (isEventActive[i] && hasEndedEvent[i] == false)
            {
                foreach (var eveObj in eventObjList[i].GetComponents<IEvent>())
                {
                    eveObj.SetActive(true);
                }
                hasEndedEvent[i] = true;
            }
        }

        if (isEventInit)
        {
            // Ticking isEventInit in the inspector resets only the first IEvent on the object at
            // initNum, and then clears itself.
            eventObjList[initNum].GetComponent<IEvent>().EventInit();

            isEventInit = false;
        }
    }

    public void EventBoolInit(GameObject obj, bool isAgainActive)
    {
        for (int i = 0; i < eventNum; i++)
        {
            if (eventObjList[i] == obj)
            {
                isEventActive[i] = false;

                // Without isAgainActive the event stays marked handled, so it can never fire
                // again.
                if (isAgainActive)
                {
                    hasEndedEvent[i] = false;
                }
            }
        }
    }


}
