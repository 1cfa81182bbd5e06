/*
 * Shows the current frame rate, the fixed physics rate, and the highest and lowest frame rates
 * seen. The text refreshes on each physics step.
 */
using UnityEngine;
using UnityEngine.UI;

public class CheckFPS : MonoBehaviour
{
    [SerializeField]
    private Text fpsText;
    private float updatefps;
    private float fixedfps;
    private float maxfps;
    private float minfps;
    // Start is called before the first frame update
    void Start()
    {
        maxfps = 0;
        // Starts high, so the first qualifying reading becomes the minimum.
        minfps = 1000;
    }

    // Update is called once per frame
    void Update()
    {
        updatefps = 1 / Time.deltaTime;
        if(updatefps > maxfps)
        {
            maxfps = updatefps;
        }
        // Readings of 10 fps or less never lower the minimum.
        if(updatefps < minfps && updatefps > 10)
        {
            minfps = updatefps;
        }
    }

    private void FixedUpdate()
    {
        fixedfps = 1 / Time.fixedDeltaTime;
        fpsText.text = string.Format("fps:{0}\nfixed:{1}\nMax:{2}, Min:{3}", updatefps, fixedfps, maxfps, minfps);
    }
}
