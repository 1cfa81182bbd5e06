/*
 * Fades global fog in and out. Each player entry toggles fogFlag and restarts the step counter, so
 * density rises by 0.01 every 50 physics steps while the flag is on. Once it is off, density falls
 * by the same amount until it is no longer above zero.
 */
using UnityEngine;

public class FogTest : MonoBehaviour
{
    [SerializeField] private bool fogFlag;

    private int timeCount;
    
    // Start is called before the first frame update
    void Start()
    {
        RenderSettings.fog = true;

        RenderSettings.fogDensity = 0.0f;
    }

    // Update is called once per frame
    void Update()
    {
    }

    void FixedUpdate()
    {
        if (fogFlag)
        {
            timeCount++;
            if (timeCount % 50 == 0)
            {
                // There is no upper bound, so density keeps rising for as long as the flag stays
                // on.
                RenderSettings.fogDensity += 0.01f;
            }
        }

        if (!fogFlag && RenderSettings.fogDensity > 0.0f)
        {
            timeCount++;
            if (timeCount % 50 == 0)
            {
                RenderSettings.fogDensity -= 0.01f;
            }
        }
    }

    void OnTriggerEnter(Collider other)
    {
        if ((other.gameObject.tag == "Player"))
        {
            if(!fogFlag)
            {
                fogFlag = true;
                // Resetting the counter makes the first change come a full 50 steps after the
                // toggle.
                timeCount = 0;
            }
            else if(fogFlag)
            {
                fogFlag = false;
                timeCount = 0;
            }
        }
    }
}
