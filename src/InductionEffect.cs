/*
 * Makes the object bob up and down and spin endlessly with DOTween; Awake records the starting
 * height and Start launches both infinite loops once.
 */
using UnityEngine;
using DG.Tweening;

public class InductionEffect : MonoBehaviour
{
#region 変数
	[SerializeField]
	GameObject mark;
	[SerializeField]
	float markMoveVal;
	[SerializeField]
	float markMoveTime;
	[SerializeField]
	float markDefPos;
	[SerializeField]
	Ease easeMode;

	Sequence sequence;
#endregion

#region スタートメソッド
	private void Awake() 
	{
		markDefPos = transform.position.y;
	}

	// Use this for initialization
	void Start () 
	{
		MoveMark();
	}
#endregion

#region 更新メソッド
	// Update is called once per frame
	void Update () 
	{
		
	}
#endregion

#region メソッド
	void MoveMark()
	{
		transform.DOMoveY(markDefPos + markMoveVal, markMoveTime)
		.SetLoops(-1, LoopType.Yoyo);

		// Each loop adds 180 degrees about the local Y axis with the chosen ease, so the turning
		// never stops.
		transform.DORotate(Vector3.up * 180.0f, 1.0f, RotateMode.LocalAxisAdd)
		.SetEase(easeMode)
		.SetLoops(-1);
	}
#endregion
}
