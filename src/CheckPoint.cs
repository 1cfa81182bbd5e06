/*
 * Keeps the ordered list of checkpoints, with index 0 as the current one. Start hides and disables
 * all entries but the first. FixedUpdate keeps the head enabled and visible. DeleteList drops a
 * reached checkpoint together with every entry before it. isUpdate tells NewTarget that the head
 * has changed.
 */
using UnityEngine;
using System.Collections.Generic;

public class CheckPoint : MonoBehaviour
{
    public List<GameObject> cubeArray;
    [HideInInspector] public bool isUpdate;
    void Start()
    {
        isUpdate = true;
        for(int i= 1; i <= cubeArray.Count - 1; i++)
        {
            cubeArray[i].GetComponent<SphereCollider>().enabled = false;
            cubeArray[i].GetComponentInChildren<SpriteRenderer>().enabled = false;
        }
    }

    public void FixedUpdate()
    {
        if (cubeArray?.Count > 0)
        {
            if (!cubeArray[0].GetComponent<SphereCollider>().enabled)
            {
                cubeArray[0].GetComponent<SphereCollider>().enabled = true;
            }
            if (cubeArray[0].transform.GetChild(0).gameObject.GetComponent<SpriteRenderer>())
            {
                cubeArray[0].transform.GetChild(0).gameObject.GetComponent<SpriteRenderer>().enabled = true;
            }
        }
    }
    public void DeleteList(GameObject objPos)
    {

        if (!cubeArray.Contains(objPos))
        {
            return;
        }
        int index = cubeArray.IndexOf(objPos);
        // Reaching the entry at index 2 removes three entries, so the old index 3 becomes the new
        // head.
        cubeArray.RemoveRange(0, index + 1);
    }
}
