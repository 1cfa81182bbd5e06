/*
 * Passes player hits on the boss body to Boss_Enemy.CollisionBody, at most once per 0.2 s cooldown
 * that counts down in FixedUpdate.
 */
using UnityEngine;

public class Boss_Body : MonoBehaviour
{
    [SerializeField]
    private Boss_Enemy boss;
    private float damageCoolTime;
    private float defaultDamageCoolTime;

    // Start is called before the first frame update
    void Start()
    {
        damageCoolTime = 0;
        defaultDamageCoolTime = 0.2f;
    }

    // Update is called once per frame
    void FixedUpdate()
    {
        if (damageCoolTime >= 0)
        {
            damageCoolTime -= Time.fixedDeltaTime;
        }
    }

    private void OnCollisionEnter(Collision collision)
    {
        if (collision.gameObject.CompareTag("Player"))
        {
            // A touch within 0.2 s of the last counted hit is ignored; the timer goes just below
            // zero and then stops counting.
            if(damageCoolTime > 0)
            {
                return;
            }
            boss.CollisionBody();
            damageCoolTime = defaultDamageCoolTime;
        }
    }
}
