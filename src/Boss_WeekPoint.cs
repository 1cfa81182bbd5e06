/*
 * Passes Player collisions on the weak point to the boss's WeekPoint. It copies the boss's canIvy
 * into canIvy2 at start and on every physics step.
 */
using UnityEngine;

public class Boss_WeekPoint : MonoBehaviour
{
    [SerializeField]
    private Boss_Enemy boss;
    [HideInInspector]public bool canIvy2;
    void Start()
    {
        canIvy2 = boss.canIvy;
    }

    void Update()
    {
        Debug.Log("Weak : " + canIvy2);
    }

    void FixedUpdate()
    {
        canIvy2 = boss.canIvy;
    }

    private void OnCollisionEnter(Collision collision)
    {
        if(collision.gameObject.CompareTag("Player"))
        {
            boss.WeekPoint();
        }
    }
}
