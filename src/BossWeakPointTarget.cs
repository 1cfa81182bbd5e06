using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Arrow that points out the boss's weak point while the boss is stunned.
/// </summary>
public class BossWeakPointTarget : MonoBehaviour
{
    public Image arrow;
}
