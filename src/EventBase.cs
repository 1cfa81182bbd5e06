/*
 * Base for event objects: on player contact it reports itself to EventTriggerMgr, whose flag
 * EventConditionMgr turns into an active event. EventActivater then calls SetActive(true), and
 * EventInit undoes both flags.
 */
using UnityEngine;

public class EventBase : MonoBehaviour , IEvent
{
    protected EventTriggerMgr triggerMgr;
    protected EventActivater activater;

    protected Collider checkCollider;

    // Ä”­“®‰Â”\‚©‚Ç‚¤‚©
    [SerializeField] private bool isAgainActive;

    protected virtual void Awake()
    {
        // Both managers are looked up by object name unless already assigned, so scene objects
        // with these exact names must exist.
        if (triggerMgr == null) triggerMgr = GameObject.Find("EventTriggerManager").GetComponent<EventTriggerMgr>();
        if (activater == null) activater = GameObject.Find("EventActivater").GetComponent<EventActivater>();

        if (gameObject.GetComponent<Collider>() != null)
        {
            checkCollider = gameObject.GetComponent<Collider>();
        }
        else
        {
            checkCollider = null;
        }
    }

    private void OnTriggerEnter(Collider other)
    {
        // Objects without a Collider never report, even if a trigger message arrives.
        if (checkCollider == null) return;

        // Player‚É“–‚½‚Á‚½‚ç
        if (other.CompareTag("Player"))
        {
            triggerMgr.CheckTriggerObj(gameObject);
        }
    }

    public virtual void SetActive(bool isActive)
    {
    }

    /// <summary>
    /// Clears this object's event flag in EventActivater and its trigger flag in EventTriggerMgr.
    /// </summary>
    public virtual void EventInit()
    {
        activater.EventBoolInit(gameObject, isAgainActive);
        triggerMgr.TriggerObjInit(gameObject);
    }
}
