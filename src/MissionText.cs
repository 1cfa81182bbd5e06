using UnityEngine;

public class MissionText : MonoBehaviour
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
            Invoke("ShowNextMission", 3.0f);
        }

    }
    void ShowNextMission()
    {
        mission.SetActive(false);
        check.SetActive(false);
        mission2.SetActive(true);
    }
}
