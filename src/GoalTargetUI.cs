/*
 * Hides the goal marker until every listed enemy is gone. Start takes the last entry off the check
 * point's cube list and hides its sprite, and GoalAppear later appends it again and raises the
 * check point's isUpdate flag.
 */
using UnityEngine;
using DG.Tweening;
using System.Collections.Generic;

public class GoalTargetUI : MonoBehaviour
{
#region プロパティ
	[SerializeField]
	CheckPoint checkPoint;

	[SerializeField]
	List<GameObject> Enemy;

	bool once = true;
#endregion

#region 変数
	GameObject GoalTarget;	// ゴールのTargetUIポイント
#endregion

#region スタートメソッド
	// Use this for initialization
	void Start () 
	{
		GoalTarget = checkPoint.cubeArray[checkPoint.cubeArray.Count - 1];
		checkPoint.cubeArray.RemoveAt(checkPoint.cubeArray.Count - 1);

		GoalTarget.GetComponentInChildren<SpriteRenderer>().enabled = false;
	}
#endregion

#region 更新メソッド
	// Update is called once per frame
	void Update () 
	{
		for (int i = 0; i < Enemy.Count; i++)
		{
			// Destroyed enemies compare equal to null under Unity's object equality, so they drop
			// out of the list here.
			if (Enemy[i] == null)
				Enemy.RemoveAt(i);
		}

		if (Enemy.Count == 0 && once == true)
		{
			GoalAppear();
		}
	}
#endregion

#region 出現メソッド
	void GoalAppear()
	{
		checkPoint.cubeArray.Add(GoalTarget);
		checkPoint.isUpdate = true;
		// Clearing once keeps the marker from being appended again on later frames.
		once = false;
	}
#endregion
}
