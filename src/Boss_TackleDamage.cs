/*
 * Forwards each trigger entry by a Player-tagged object to the boss's TackleDamage.
 */
using UnityEngine;

public class Boss_TackleDamage : MonoBehaviour
{
    [SerializeField]
    private Boss_Enemy boss;
    void Start()
    {
        
    }

    void Update()
    {
        
    }

    private void OnTriggerEnter(Collider other)
    {
        if(other.gameObject.CompareTag("Player"))
        {
            boss.TackleDamage();
        }
    }
}
