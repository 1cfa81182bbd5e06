/*
 * Inspector-driven test enemy: Constract runs in Start, and each time moveReload is ticked the
 * next physics step runs the chosen movePattern once through the Enemy helpers.
 */
using UnityEngine;

public class EnemyClassTest : Enemy
{
    [SerializeField] private int movePattern;
    [SerializeField] bool moveReload;

    // Start is called before the first frame update
    void Start()
    {
        Constract();      
    }


    protected override void FixedUpdate()
    {
        // Running the base step first means a pattern chosen here only takes effect on the next
        // physics step.
        base.FixedUpdate();

        if (moveReload)
        {
            MoveSwitch(movePattern);
            // Clearing the flag makes each tick trigger exactly one call.
            moveReload = false;
        }
    }

    void MoveSwitch(int Pattern)
    {
        switch (Pattern)
        {
            // Any pattern outside 0–7 does nothing.
            default:
                break;

            case 0:
                ContinueMoveByVec(new Vector3(-1.0f,0.0f,0.0f));
                break;
            case 1:
                ContinueRelativeMoveByVec(new Vector3(-1.0f, 0.0f, 0.0f));
                break;
            case 2:
                MoveSomeSecondsByVec(new Vector3(1.0f,0.0f,0.0f),5.0f);
                break;
            case 3:
                HardStopMove();
                break;
            case 4:
                // The player's position is taken once here, so the enemy turns toward where the
                // player stood, not where the player moves next.
                LookAt(playerObj.transform.position, 0.5f);
                break;
            case 5:
                RotateByEuler(new Vector3(0.0f, 180.0f, 0.0f), 1.0f);
                break;
            case 6:
                RotateByAddEuler(new Vector3(0.0f, 90.0f, 0.0f), 1.0f);
                break;
            case 7:
                StopRotate();
                break;
        }

    }

}
