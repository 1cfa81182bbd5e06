/*
 * Shield attached to a Shield_Enemy that absorbs the player's attacks. Player contact while the
 * player can attack spends one of breakTime, limited by a cooldown; other player contact damages
 * the player with the enemy's attack power, doubled while the enemy attacks. At zero, the shield
 * plays a break sound, hands its enemy to PIvyMover.lastEnemy and deactivates.
 */
using UnityEngine;

using CriWare;

public class ShieldScript : MonoBehaviour 
{
	// 盾が壊れるまでの回数
	[SerializeField, Header("盾が壊れるまでの回数")]
	private int breakTime;
	// 盾のクールタイム
	[SerializeField]
	private float defCoolTime;
	[SerializeField]
	private SoundManager_01 soundMgr;
	// サウンド再生用コンポーネント(サウンドが鳴り終わったら削除するやつ)
	private CriAtomSource atomSource;

	private float coolTime; // 盾のクールタイム
	private GameObject playerObj;

	public Shield_Enemy _enemy; // 親の敵の情報を引っ張ってくる変数
	public bool contactIvy; // IvyMoverで情報を取得するときに使う子の盾の蔦と接触してるかどうかの判定

	// プレイヤーから引っ張ってくる情報
	private PStatus pStatus;
	private PIvyMover pIvyMover;

	private void Awake() 
	{
		// GameObject.Find("CRIAtom")は親にアタッチされているSoundManager_01を入手するため
		soundMgr = GameObject.Find("CRIAtom").GetComponent<SoundManager_01>();
	}
	// Use this for initialization
	void Start () 
	{
		playerObj = GameObject.FindGameObjectWithTag("Player");
		pStatus = playerObj.GetComponent<PStatus>();
		pIvyMover = playerObj.GetComponent<PIvyMover>();
		coolTime = defCoolTime;

		contactIvy = false;
	}
	
	// Update is called once per frame
	void Update () 
	{
		if (coolTime >= 0)
		{
			coolTime -= Time.deltaTime;
		}
		// Only exactly zero breaks the shield, e.g. breakTime 3 breaks on the third hit landing
		// outside the cooldown.
		if (breakTime == 0)
		{
			ShieldBreak();
		}
		ContactIvyState();
	}

	private void OnCollisionEnter(Collision col) 
	{
		// プレイヤーの攻撃を受けた時の処理
		if (col.gameObject == playerObj && playerObj.GetComponent<PState>().canAttack)
		{
			// colEnemy is raised on every attacking contact, even when the cooldown drops the hit.
			ShieldBreakProcess();
			_enemy.colEnemy = true;
		}
		else if (col.gameObject == playerObj && _enemy.enemyState == Enemy.EnemyState.Attack)
		{
			pStatus.Damage(_enemy.attackPower * 2);
		}
		else if (col.gameObject == playerObj && !playerObj.GetComponent<PState>().canAttack)
		{
			pStatus.Damage(_enemy.attackPower);
		}
	}

	private void ShieldBreakProcess()
	{
		if (coolTime > 0)
		{
			return;
		}
		breakTime--;

		// The last hit plays no hit sound here because ShieldBreak plays its own.
		if (breakTime > 0)
		{
			Vector3 vec = transform.position;
			atomSource = soundMgr.GetCreatedPfCASource(vec, 23);
			atomSource.Play();
		}

		coolTime = defCoolTime;
	}
	
	// 盾のHPが0になったら破棄するメソッド
	private void ShieldBreak()
	{	
		Vector3 vec = transform.position;
		atomSource = soundMgr.GetCreatedPfCASource(vec, 28);
		atomSource.Play();
		_enemy.contactIvy = false; // 親の碇が刺さてる状態をなくす
		pIvyMover.lastEnemy = _enemy.gameObject; // PIvyMoverにオブジェクトを預ける
		// Deactivating stops this Update, so ShieldBreak runs once.
		gameObject.SetActive(false);
		
	}
	
	// 上のStateが接触してる状態がどうか切り替える
	private void ContactIvyState()
	{
		// A true contactIvy is passed up to the enemy; a false one leaves the enemy's flag
		// unchanged.
		if (contactIvy)
		{	
			_enemy.contactIvy = true;
			return;
		}
		else if (!contactIvy && !_enemy.contactIvy)
		{
			_enemy.contactIvy = false;
		}
	}
}
