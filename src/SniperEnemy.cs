/*
 * Enemy that turns toward the player and fires aimed bullets on a timer. FixedUpdate counts the
 * timer down, arms the attack once it runs out in Move, Stay or AttackAffter, and enters
 * AttackBefore when the player is within attackDistance. AttackBefore shows a line from the muzzle
 * to the player for one second, then Attack fires one bullet, restarts the timer and moves to
 * AttackAffter. The order AttackTimes, SwitchState, MovingByState within each step matters, since
 * each reads the flags the one before it set.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.SceneManagement;

public class SniperEnemy : Enemy
{
	// 攻撃用の弾
	[SerializeField, Header("攻撃用の弾")]
	private GameObject bullet;
	// 攻撃の弾の速度
	[SerializeField, Header("攻撃の弾の速度")]
	private float bulletSpeed;
	// 攻撃の発射位置
	[SerializeField, Header("攻撃の発射位置")]
	private GameObject shootPoint;
	// この敵が攻撃するプレイヤーとの距離
	[SerializeField, Header("この敵が攻撃するプレイヤーとの距離")]
	private float attackDistance;
	[SerializeField,Header("敵の攻撃間隔")]
	private float defAttackTime;
	private float attackTime;			//攻撃までの時間の測定
	// 死んだときの爆発エフェクト
	[SerializeField, Header("死んだときの爆発エフェクト")]
	private GameObject explosionEffect;
	// この敵の回転(旋回)速度
	[SerializeField, Header("この敵の回転(旋回)速度")]
	private float rotSpeed;

	private LineRenderer lineRenderer;

	[SerializeField]
	private bool canAttack;		//攻撃可能か
	private bool isAttack;		//攻撃中か
	private bool lineOn;

	// Use this for initialization
	void Start () 
	{
		Constract();
		attackTime = defAttackTime;
		// The LineRenderer must sit on the shootPoint object.
		lineRenderer = shootPoint.GetComponent<LineRenderer>();
		canAttack = false;
		isAttack = false;
		lineOn = false;
	}
	
	protected override void Update() 
	{
		base.Update();
		LookAtRotation();

	}

	// 物理演算的なことはこっちで記載する
	protected override void FixedUpdate() 
	{
		base.FixedUpdate();

		// Returning keeps the rest of this step from acting on an enemy already marked for
		// destruction.
		if (!IsAlive())
		{
			Destroy(this.gameObject);
			return;
		}

		// 攻撃までの時間を図る
		AttackTimes();

		// 攻撃モードにする
		SwitchState();

		// 状態ごとの処理
		MovingByState();

		Debug.Log(enemyState);
	}

	// 状態ごとの処理
	private void MovingByState()
	{
		switch (enemyState)
		{
			case EnemyState.AttackBefore:
			{
				// Clearing canAttack keeps SwitchState from restarting AttackBefore while the line
				// is showing.
				canAttack = false;
				Debug.Log("1");
				LinerendererOn(true);	//線を出す
				Debug.Log("2");
				// Called every physics step, so the line follows the player while it is visible.
				BulletLine();
				Debug.Log("3");
				// The line stays on for 1 s from the first step in AttackBefore; lineOn keeps the
				// later steps from starting more delayed switches.
				if (!lineOn)
				{
					lineOn = true;
					StartCoroutine(DelayCoroutine(1.0f, () => {
						LinerendererOn(false);
						lineOn = false;
						enemyState = EnemyState.Attack;
					}));
				}
				break;
			}
			case EnemyState.Attack:
			{
				ShootBullet();
				Debug.Log("4");
				enemyState = EnemyState.AttackAffter;
				Debug.Log("5");
				break;
			}
		}
	}

	// 攻撃モードにする
	private void SwitchState()
	{
		if (distanceOfPlayer <= attackDistance && attackTime <= 0)
		{
			if (canAttack)
			{
				enemyState = EnemyState.AttackBefore;    // 敵の状態を攻撃状態にする
			}
		}
		
	}

	// プレイヤーの方に回転する
	private void LookAtRotation()
	{
		Vector3 vec = new Vector3(0.0f, 0.5f, 0.0f);
		Vector3 point = new Vector3(transform.position.x, transform.position.y - transform.localScale.y / 2, transform.position.z);
		var targetRotation = Quaternion.LookRotation((playerObj.transform.position + vec) - point, Vector3.up);
		var dist = rotSpeed * Time.deltaTime;
		targetRotation = Quaternion.RotateTowards(transform.rotation, targetRotation, dist);
		transform.rotation = targetRotation;
	}

	// 弾を撃つ
	private void ShootBullet()
	{
		// Fires only once the timer has run out, then restarts the full interval.
		if (attackTime > 0)
		{
			return;
		}
		GameObject obj = Instantiate(bullet, shootPoint.transform.position, Quaternion.identity);
		Vector3 vec = new Vector3(0.0f, 0.5f, 0.0f);

		// The direction is fixed when fired, aimed 0.5 above the player, and the bullet prefab
		// needs a Rigidbody for its velocity to be set.
		var dir = ((playerObj.transform.position + vec) - shootPoint.transform.position).normalized;
		
		obj.GetComponent<Rigidbody>().velocity = dir * bulletSpeed;
		attackTime = defAttackTime;
	}

	private void BulletLine()
	{
		if (!lineRenderer.enabled)
		{
			return;
		}
		
		if (lineRenderer.enabled == true)
		{
			canAttack = false;
			var poss = new Vector3[]{shootPoint.transform.position, playerObj.transform.position};
			lineRenderer.SetPositions(poss);
		}
	}
	
	private void LinerendererOn(bool switching)
	{
		lineRenderer.enabled = switching;
	}

	/// <summary>
	/// With defAttackTime 3 and the player in range, shots come about every 4 s: the timer runs 3
	/// s, then the aiming line shows for 1 s.
	/// </summary>
	private void AttackTimes()
	{
		if (attackTime > 0)
			attackTime -= Time.fixedDeltaTime;
		
		if (attackTime <= 0)
		{
			// AttackBefore and Attack keep canAttack false, so a new attack can only be armed
			// after the shot.
			if (enemyState == EnemyState.Move || enemyState == EnemyState.AttackAffter || enemyState == EnemyState.Stay)
			{
				canAttack = true;
			}
			else
			{
				canAttack = false;
			}
		}

	}
}
