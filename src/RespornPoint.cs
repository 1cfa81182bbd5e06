/*
 * One second after the Player enters this trigger the BoxCollider is switched off, so later
 * entries are no longer detected.
 */
using UnityEngine;

public class RespornPoint : MonoBehaviour
{
#region 変数
	BoxCollider boxCollider;
#endregion

#region スタートメソッド
	// Use this for initialization
	void Start () 
	{
		boxCollider = GetComponent<BoxCollider>();
	}
#endregion

#region 更新メソッド
	// Update is called once per frame
	void Update () 
	{
		
	}
#endregion

#region メソッド
	private void OnTriggerEnter(Collider other) 
	{
		if (other.gameObject.CompareTag("Player"))
		{	
			Invoke("EnableCol", 1.0f);
		}
	}

	private void EnableCol()
	{
		boxCollider.enabled = false;
	}
#endregion
}
