/*
 * Plays the goal cutscene on a PlayableDirector, locks the player's state and movement, plays a
 * sound at the player, and after time seconds freezes the game and shows the title and next
 * buttons. The sequence can start from the first Update, from the pinos object entering this
 * trigger, or from a StartGoal call. The buttons call Title or Goal, which play a select sound and
 * load a scene; Goal only pauses the movie when isGoNext is false.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Playables;
using UnityEngine.SceneManagement;

using CriWare;

// ゴールした際に立ち位置を固定しカメラの映像に切り替える
// グラップルポイントすらも触れないようにする
public class ProtoGoalMovie : MonoBehaviour
{
	// ゴールした後に遷移するかどうか
	[SerializeField]
	private bool isGoNext;
	// 遷移先のシーン
	[SerializeField]
	private int nextSceneNum;
	// ピノスのオブジェクト
	[SerializeField]
	private GameObject pinos;
	// プレイされるためのポジション?
	[SerializeField]
	private PlayableDirector playableDirector;
	// シーンを管理するクラス
	[SerializeField]
	private ScenesManager scenesMgr;
	// タイムマネージャ
	[SerializeField]
	private TimeManager timeMgr;
	public bool isPlay;		//再生されたか

	private PState pState;
	private PMover pMover;

	// 素材置き場のあれ
	[SerializeField]
	private SoundManager_01 soundMgr;
	// サウンド再生用コンポーネント(サウンドが鳴り終わったら削除するやつ)
	private CriAtomSource atomSource;

	[SerializeField]
	private float time = 6.0f;

	// 各ボタンオブジェクト
	public GameObject titleButton;
	public GameObject nextButton;


	// Use this for initialization
	private void Awake() 
	{
		// GameObject.Find("CRIAtom")は親にアタッチされているSoundManager_01を入手するため
		soundMgr = GameObject.Find("CRIAtom").GetComponent<SoundManager_01>();
		
	}
	void Start () 
	{

		// The serialized reference is replaced by the object named SceneManager, which
		// ScenesManager keeps alive across scene loads.
		scenesMgr = GameObject.Find("SceneManager").GetComponent<ScenesManager>();
		pState = pinos.GetComponent<PState>();
		pMover = pinos.GetComponent<PMover>();
		
		isPlay = false;
	}
	
	// Update is called once per frame
	void Update () 
	{
		// Update only runs while the object is active, so this fires on its first frame and isPlay
		// stops it repeating.
		if (gameObject.activeSelf == true && !isPlay)
		{	
			isPlay = true;
			playableDirector.Play();		//戦闘終了後のムービー始動
			timeMgr.isCleared = true;
			Debug.Log("Clear");
			//戦闘終了後移動できないようにする
			pState.canMove = false;
			pState.isDuringGrapple = false;
			pState.isCollisionOther = true;
			pMover.enabled = false;	
			pMover.pinosWalkSpeed = 0f;			

			// ピノスの走り音を止める
			atomSource = soundMgr.GetCreatedPfCASource(pinos.transform.position, 62);
			atomSource.Play();

			// Invoke counts scaled time, so buttonIndicate arrives time seconds later while
			// timeScale is still above zero.
			Invoke("buttonIndicate" , time);
		}
	}

	private void OnTriggerEnter(Collider other)
	{
		if (other.gameObject == pinos)
		{
			playableDirector.Play();		//再生
			pinos.GetComponent<PMover>().enabled = false;
			Invoke("buttonIndicate" ,time);
		}
	}

	// ターゲットがプレイされた瞬間に呼び出され、呼び出した瞬間の座標からムービーを再生する
	public void StartGoal()
	{	
		playableDirector.Play();
		// pState is still null if StartGoal runs before this object's Start, so the components are
		// fetched here.
		if (pState == null)
		{	
			Debug.Log("Null");
			pState = pinos.GetComponent<PState>();
			pMover = pinos.GetComponent<PMover>();
		}
		
		//戦闘終了後移動できないようにする
		pState.canMove = false;
		pState.isDuringGrapple = false;
		pState.isCollisionOther = true;
		pMover.enabled = false;	
		pMover.pinosWalkSpeed = 0f;		

		// ピノスの走り音を止める
		atomSource = soundMgr.GetCreatedPfCASource(pinos.transform.position, 62);
		atomSource.Play();

		Invoke("buttonIndicate", time);

	}

	// ゴールのボタンに設けられたメソッド
	public void Goal()
	{	
		scenesMgr.PlaySelectSound();

		playableDirector.Pause();


		if (!isGoNext)
		{
			return;
		}

		scenesMgr.SceneLoading(nextSceneNum);

		// buttonIndicate left timeScale at 0, so it is set back to 1 for the next scene.
		Time.timeScale = 1f;
	}

	// タイトルの方のボタンに設けられたメソッド
	public void Title()
	{	
		scenesMgr.PlaySelectSound();

		scenesMgr.LoadScene("TitleScene2");

		Time.timeScale = 1f;
	}

	// ボタンUI
	public void buttonIndicate()
	{	
		// Inの時間が過ぎたらボタンを出して再生を止める
		Time.timeScale = 0f;

		// The cursor is freed and shown so the buttons can be clicked.
		Cursor.visible = true;
		Cursor.lockState = CursorLockMode.None;

		titleButton.SetActive(true);
		nextButton.SetActive(true);
	}
}
