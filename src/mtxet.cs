using UnityEngine;

public class mtxet : MonoBehaviour
{
    public GameObject mission;
    public GameObject mission2;

    public GameObject check;
    public GameObject area;

    // Start is called before the first frame update
    void Start()
    {
        check.SetActive(false);
        mission2.SetActive(false);
    }

    // Update is called once per frame
    void Update()
    {
    }
    /// <summary>
    /// A Player-tagged collider shows check. Three seconds later mission and check are hidden and
    /// mission2 is shown.
    /// </summary>
    void OnTriggerEnter(Collider other)
    {
        if (other.gameObject.tag == "Player")
        {
            check.SetActive(true);
            // Invoke by name calls the Destroy() method below, not Object.Destroy.
            Invoke("Destroy", 3.0f);
        }

    }
    void Destroy()
    {
        mission.SetActive(false);
        check.SetActive(false);
        mission2.SetActive(true);
    }
}
