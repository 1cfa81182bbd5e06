/*
 * Paints a ten-leaf health gauge from pStatus._life, which comes from the HPGage base class. Each
 * frame Update calls HPCount, which turns every leaf green at life 10. Otherwise it grays leaves
 * from index 9 down to the current life, keeping the last value in beforeHP so repainting happens
 * only on change. HpDown is a coroutine form of the same check that waits two seconds before
 * refilling.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class HPUI : HPGage
{
    /// <summary>
    /// The loops index leafUI by hpLeaf.Length and from 9 downward, so both arrays need at least
    /// ten entries.
    /// </summary>
    [SerializeField] private GameObject[] hpLeaf = new GameObject[10];//10チャンクしているゲージと仮定
    [SerializeField] private Image[] leafUI = new Image[10];

    private int hpCount;
    public Material hpMaterial;
    public Material lowHpMaterial;

    // Start is called before the first frame update
    void Start()
    {
        
    }


    int currentHP;
    int beforeHP;

    // Update is called once per frame
    void Update()
    {
        Debug.Log(currentHP);
        HPCount();
    }

    IEnumerator HpDown()
    {
        currentHP = (int)pStatus._life;//floatから呼び出し

        if (currentHP == 10)
        {
            yield return new WaitForSeconds(2.0f);
            for (int n = 0; n < hpLeaf.Length; n++)
            {
                leafUI[n].color = Color.green;
            }
        }
        else if (currentHP != beforeHP)
        {
            // With life 7 this grays indices 9, 8 and 7, leaving leaves 0 to 6 as they were.
            for (int i = (9); i >= currentHP; i--)
            {
                leafUI[i].color = Color.gray;
            }
        }
        currentHP = beforeHP;
    }

    void HPCount()
    {
        // The cast truncates, so a life of 6.7 is treated as 6.
        currentHP = (int)pStatus._life;//floatから呼び出し

        if (currentHP == 10)
        {
            for (int n = 0; n < hpLeaf.Length; n++)
            {
                leafUI[n].color = Color.green;
            }
        }
        else if (currentHP != beforeHP)
        {
            // Gray leaves only turn green again when life is exactly 10; below 0 all are gray.
            for (int i = (9); i >= Mathf.Max(currentHP, 0); i--)
            {
                leafUI[i].color = Color.gray;
            }
        }
        beforeHP = currentHP;
    }
}
