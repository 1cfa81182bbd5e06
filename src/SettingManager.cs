using UnityEngine;

/// <summary>
/// Keeps the camera sensitivity that CameraScript reads and writes; the first instance survives
/// scene loads.
/// </summary>
public class SettingManager : MonoBehaviour
{
    public static SettingManager instance;

    public float sensitivity;

    void Awake()
    {
        if (instance == null)
        {
            instance = this;
            DontDestroyOnLoad(gameObject);
        }
        else
        {
            Destroy(gameObject);
        }
    }
}
