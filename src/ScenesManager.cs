/*
 * Keeps one persistent scene loader: Awake stores the first instance in the static field, keeps it
 * across loads and destroys later copies. SceneLoading shows a loading panel, hides the title menu
 * if set, and runs a coroutine that loads a listed scene while filling a slider; LoadScene(string)
 * loads by name without UI.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using CriWare;

// 画面遷移を管理するクラス
public class ScenesManager : MonoBehaviour
{
	public enum language
	{
		japanese,
		english,
	}

	public static ScenesManager instance; // インスタンス化

	[SerializeField]
	private List<string> SceneList;

	[SerializeField]
	private SoundManager_01 soundMgr;
	// サウンド再生用コンポーネント(サウンドが鳴り終わったら削除するやつ)
	private CriAtomSource atomSource;

	// 読み込みUI
	[SerializeField]
	private GameObject loadUI;
	// ゲージ部分
	[SerializeField]
	private Slider slider;

	// 現在の遷移の進行度
	private AsyncOperation async;

	// タイトルメニュー
	[SerializeField]
	private GameObject titleMenu = null;

	public language nowLanguage;

	private  Button startButton = null  ;
	private Button finButton = null;

	private ScenesManager scenesMgr;

	private void Awake()
	{
		// インスタンスが存在するかどうか判定
		if (instance == null)
		{
			instance = this;
			DontDestroyOnLoad(this.gameObject);
		}
		else
		{
			// Destroy takes effect at the end of the frame, so the rest of Awake still runs on the
			// duplicate.
			Destroy(this.gameObject);
		}
		// GameObject.Find("CRIAtom")は親にアタッチされているSoundManager_01を入手するため
		soundMgr = GameObject.Find("CRIAtom").GetComponent<SoundManager_01>();
		loadUI.SetActive(false);
		
		nowLanguage = language.japanese;

	}
	
	// Scene遷移
	public void SceneLoading(int SceneNumber)
	{
		loadUI.SetActive(true);

		if (titleMenu != null)
		{
			titleMenu.SetActive(false);
		}

		StartCoroutine (LoadScene(SceneNumber));
	}

	// 特定のシーンへ遷移
	public void LoadScene(string sceneName)
	{
		SceneManager.LoadSceneAsync(sceneName);
	}
	
	public void PlaySelectSound()
	{
		// Camera.mainはカメラを探索するため、そこからの位置を持ってきて音を流す、Camera.mainの方が早いから
		Vector3 vec = Camera.main.transform.position;
		atomSource = soundMgr.GetCreatedPfCASource(vec, 0);
		atomSource.Play();
	}

	// シーンを非同期で遷移
	IEnumerator LoadScene (int num) 
	{
		async = SceneManager.LoadSceneAsync ( SceneList[num] );   // ローディングシーンを飛ばして直接シーンへ
		while (!async.isDone) 
		{
			// Unity's load progress stops at 0.9 until activation, so dividing by 0.9 spreads it
			// over the whole slider, e.g. 0.45 shows 0.5.
			var progressVal = Mathf.Clamp01 (async.progress / 0.9f);
			slider.value = progressVal;   // スライダーの値を、読み込み進行状況(progress)に変更
			yield return null;
		}
		// Runs once the new scene is in; the coroutine survives the load because this object is
		// kept across scenes.
		loadUI.SetActive(false);
	}
}
