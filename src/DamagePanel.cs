using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Red flash over the screen: PStatus sets its alpha on a hit and it fades back out here.
/// </summary>
public class DamagePanel : MonoBehaviour
{
    public Image image;
    public float defR;
    public float defG;
    public float defB;

    void Update()
    {
        Color color = image.color;
        color.a = Mathf.Max(0f, color.a - Time.deltaTime);
        image.color = color;
    }
}
