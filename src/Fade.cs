using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Screen fade: fadeOut covers the screen with fadePanel over fadeSpeed seconds, fadeIn clears it
/// again and hides the panel.
/// </summary>
public class Fade : MonoBehaviour
{
    public GameObject fadePanel;
    public bool fadeOut;
    public bool fadeIn;
    public float fadeSpeed;

    private Image image;

    void Start()
    {
        image = fadePanel.GetComponent<Image>();
    }

    void Update()
    {
        Color color = image.color;
        if (fadeOut)
        {
            color.a = Mathf.Min(1f, color.a + Time.deltaTime / fadeSpeed);
        }
        else if (fadeIn)
        {
            color.a = Mathf.Max(0f, color.a - Time.deltaTime / fadeSpeed);
            if (color.a <= 0f)
            {
                fadeIn = false;
                fadePanel.SetActive(false);
            }
        }
        image.color = color;
    }

    /// <summary>
    /// Drops any fade still requested, so the next one starts from a clean state.
    /// </summary>
    public void ResetEvent()
    {
        fadeOut = false;
        fadeIn = false;
    }
}
