/*
 * Gimmick objects start hidden unless isStartActive is set, and Activation shows all of them.
 */
using UnityEngine;

public class GimmickActivation : MonoBehaviour
{
    [SerializeField] private GameObject[] Gimmick;
    [SerializeField] private bool isStartActive;

    // Start is called before the first frame update
    void Start()
    {
        if (!isStartActive)
        {
            foreach (GameObject obj in Gimmick)
            {
                obj.SetActive(false);
            }
        }
    }

    public void Activation()
    {
        foreach(GameObject obj in Gimmick)
        {
            obj.SetActive(true);
        }
    }
}
