/*
 * Enemy that patrols back and forth along enemyMoveVector, turns toward a nearby player and
 * explodes with a sound when its hp runs out. Each FixedUpdate casts a ray down from a right and a
 * left point; when one finds no ground within 20 units, the patrol stops and a chain of delayed
 * callbacks backs the enemy off that edge and restarts the patrol. isRecover keeps a second
 * recovery from starting while one runs, and canMove lets StopMoving cut any chain short.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

using CriWare;

public class ShieldEnemy : Enemy
{
	// この敵の回転(旋回)速度
	[SerializeField, Header("この敵の回転(旋回)速度")]
	private float rotSpeed;
	// この敵が回転するプレイヤーとの距離
	[SerializeField, Header("この敵が回転するプレイヤーとの距離")]
	private float rotationDistance;
	// 死んだときの爆発エフェクト
	[SerializeField, Header("死んだときの爆発エフェクト")]
	private GameObject explosionEffect;
	[SerializeField]
	private float enemyMoveSecond; // 緑達人の動くための秒数
	[SerializeField]
	private Vector3 enemyMoveVector; // 緑達人の動くためのベクトル
	[SerializeField]
	private Transform rayPointR; // 下にRayを飛ばすところのTransform 右
	[SerializeField]
	private Transform rayPointL; // 下にRayを飛ばすところのTransform 左
	[SerializeField]
	private bool canMove; // 動けるかどうか
	// サウンド再生用コンポーネント(サウンドが鳴り終わったら削除するやつ)
	private CriAtomSource atomSource;
	[SerializeField]
	private SoundManager_01 soundMgr;

	private bool isRecover; // 復帰中またはしている風かどうか

	protected IEnumerator move;		//誰かとくっついた時の移動を管理

	RaycastHit hitR;	// Raytransformの右からのRayの衝突情報
	RaycastHit hitL;	// Raytransformの左からのRayの衝突情報

	private void Awake() 
	{
		// GameObject.Find("CRIAtom")は親にアタッチされているSoundManager_01を入手するため
		soundMgr = GameObject.Find("CRIAtom").GetComponent<SoundManager_01>();
	}
	// Use this for initialization
	void Start () 
	{
		Constract();
		
		canMove = true;
		isRecover = false;
		Moving();
	}
	protected override void FixedUpdate() 
	{
		base.FixedUpdate();

		// The cooldown counts down in physics time, and Damage ignores hits while it is above
		// zero.
		if (damageCoolTime >= 0)
		{
			damageCoolTime -= Time.fixedDeltaTime;
		}

		// Death is checked before the edge rays so a destroyed enemy starts no recovery.
		if (!IsAlive())
		{	
			InstanceExplosionEffect();
			Destroy(this.gameObject);
			return;
		}

		// rayPointが何にも当たらなかったら
		Debug.DrawRay(rayPointR.position, Vector3.down * hitR.distance, Color.red);
		// These draw the hits from the previous step, since hitR and hitL are refreshed only by
		// the casts below.
		Debug.DrawRay(rayPointL.position, Vector3.down * hitL.distance, Color.red);

		// With enemyMoveSecond 2, the enemy steps back a third of the vector at 1 s, runs one
		// reverse leg at 2 s, restarts the patrol at 6 s and clears isRecover at 8 s.
		if (!Physics.Raycast(rayPointR.position, Vector3.down, out hitR, 20f))//　注．ここのreef.positionにrayPointのTransfomをとって来ないと固定される
		{
			if (!isRecover)
			{
				isRecover = true;
				StopMoving();
				StartCoroutine(DelayCoroutine(1.0f, () => {
					Debug.Log("1");
					// RecoverMove sets canMove back to true, which the later canMove checks in
					// this chain rely on.
					RecoverMove(-enemyMoveVector / 3, 0.1f);
					Debug.Log("2");
					StartCoroutine(DelayCoroutine(1.0f, () => {
						Debug.Log("3");
						if (!canMove)
						{
							return;
						}
						RelativeMoveSomeSecondsByVec(-enemyMoveVector, enemyMoveSecond);
						Debug.Log("4");
						if (!canMove)
						{
							return;
						}
						StartCoroutine(DelayCoroutine(enemyMoveSecond + 2.0f, () => {
							Debug.Log("5");
							if (!canMove)
							{
								return;
							}
							Moving();
							Debug.Log("6");
							StartCoroutine(DelayCoroutine(enemyMoveSecond + 0, () => {
							isRecover = false;
						}));
				}));
			}));
		}));
		}
		}

		// The left edge mirrors the right with +enemyMoveVector/3 but restarts the patrol right
		// after the second delay, clearing isRecover enemyMoveSecond later.
		if (!Physics.Raycast(rayPointL.position, Vector3.down, out hitL, 20f))
		{
			if (!isRecover)
			{	
				isRecover = true;
				StopMoving();
				StartCoroutine(DelayCoroutine(1.0f, () => {
					RecoverMove(enemyMoveVector / 3, 0.1f);
					StartCoroutine(DelayCoroutine(1.0f, () => {
						Moving();
						StartCoroutine(DelayCoroutine(enemyMoveSecond + 0, () => {
						isRecover = false;
				}));
				}));
			}));
			}
		}
	}

	protected override void Update() 
	{
		UpdateUI();

		// プレイヤーが一定距離内に近づいたら
		if (Vector3.Distance(playerObj.transform.position, transform.position) <= rotationDistance)
		{
			// プレイヤーの方を向く
			LookAtRotation();
		}

		if (Input.GetKeyDown(KeyCode.L))
		{
			StopMoving();
		}
	}
	private void LookAtRotation()
	{
		Vector3 vec = new Vector3(0.0f, 0.5f, 0.0f);
		// The aim runs from half the scale below the centre to 0.5 above the player, so the enemy
		// pitches as well as turns.
		Vector3 point = new Vector3(transform.position.x, transform.position.y - transform.localScale.y / 2, transform.position.z);

		var targetRotation = Quaternion.LookRotation((playerObj.transform.position + vec) - point, Vector3.up);
		// RotateTowards caps each turn at this many degrees, so rotSpeed is degrees per second.
		var dist = rotSpeed * Time.deltaTime;
		targetRotation = Quaternion.RotateTowards(transform.rotation, targetRotation, dist);
		transform.rotation = targetRotation;
	}

	// 死んだときに生成するメソッド
	private void InstanceExplosionEffect()
	{
		Vector3 vec = transform.position;
		atomSource = soundMgr.GetCreatedPfCASource(vec, 19);
		atomSource.Play();
		Instantiate(explosionEffect, vec, Quaternion.identity);
	}

	/// <summary>
	/// Runs one leg along enemyMoveVector, waits enemyMoveSecond + 2 s, runs back, waits again and
	/// calls itself, e.g. enemyMoveSecond 3 gives a 10 s cycle that ends once canMove is false or
	/// the coroutines are stopped.
	/// </summary>
	private void Moving()
	{
		Debug.Log("move");
		if (!canMove)
		{
			return;
		}
		RelativeMoveSomeSecondsByVec(enemyMoveVector, enemyMoveSecond);
		if (!canMove)
		{
			return;
		}
		StartCoroutine(DelayCoroutine(enemyMoveSecond + 2.0f, () => {
			if (!canMove)
			{
				return;
			}
			RelativeMoveSomeSecondsByVec(-enemyMoveVector, enemyMoveSecond);
			if (!canMove)
			{
				return;
			}
			StartCoroutine(DelayCoroutine(enemyMoveSecond + 2.0f, () => {
				if (!canMove)
				{
					return;
				}
				Moving();
			}));
		}));
	}

	public override void Damage(int power)
	{
		// Hits inside the cooldown are dropped, and each accepted hit restarts it from
		// defaultDamageCoolTime.
		if (damageCoolTime > 0)
		{
			return;
		}
		hp -= power;
		damageCoolTime = defaultDamageCoolTime;
	}

	// 復帰するメソッド
	private void RecoverMove(Vector3 vec, float second)
	{
		RelativeMoveSomeSecondsByVec(vec, second);
		canMove = true;
	}

	// 止まるメソッド
	private void StopMoving()
	{
		HardStopMove();
		// Drops the patrol steps still waiting, so a later recovery starts the only loop.
		StopAllCoroutines();
		canMove = false;
		Debug.Log("Stop");
	}

}
