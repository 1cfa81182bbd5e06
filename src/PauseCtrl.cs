/*
 * Runs the pause menu as a set of UI groups switched on and off, together with Time.timeScale and
 * the cursor lock. Escape pauses only while timeScale is 1. It takes the camera position for the
 * sounds, plays the pause sound and opens the main page. Each sub-page method hides the main page,
 * shows its own group and plays the confirm sound. Pause goes back to the main page with the
 * cancel sound, and BTG closes the menu and resumes time. GoToTitle resumes and then loads scene 0
 * through ScenesManager.
 */
using CriWare;
using UnityEngine;

public class PauseCtrl : MonoBehaviour
{
    [SerializeField] GameObject target;                 //　ポーズメニュー
    [SerializeField] GameObject panel;                  //　半透明のパネル
    [SerializeField] GameObject MenuUI;                 //　UI非表示
    [SerializeField] public GameObject[] pauseUI;       //　ポーズメニューUI
    [SerializeField] public GameObject[] setSensitiveUI;//　感度変更UI
    [SerializeField] public GameObject[] setSoundUI;    //　音量変更UI
    [SerializeField] public GameObject[] GoToTitleCheckUI;  //　タイトルに移動するか確認　UI
    [SerializeField] public GameObject[] finCheckUI;    //　ゲーム完全終了確認　UI
    /// <summary>
    /// The serialized value is replaced in Awake by the SoundManager_01 found on the "CRIAtom"
    /// object.
    /// </summary>
    [SerializeField] private SoundManager_01 soundMgr;
    private CriAtomSource atomSource;
    private Vector3 pos;
    private ScenesManager scenesMgr;

    void Awake()
    {
        soundMgr = GameObject.Find("CRIAtom").GetComponent<SoundManager_01>();
    }

    void Start()
    {
        // The game starts with the cursor locked and hidden for camera control.
        CursorOff();
        target.SetActive(true);
        MenuUI.SetActive(true);
        scenesMgr = GameObject.Find("SceneManager").GetComponent<ScenesManager>();
    }

    void Update()
    {
        if (Input.GetKeyDown(KeyCode.Escape) &&
            Time.timeScale == 1)    //　Escapeを押して時が止まっていないならtrue
        {
            // Menu sounds play at this stored position until the next Escape. Before the first
            // Escape it is still the zero vector.
            pos = Camera.main.transform.position;
            atomSource = soundMgr.GetCreatedPfCASource(pos, (int)SoundManager_01.SEType.SE_PAUSE);
            atomSource.Play();
            StartPause();
        }
    }

    // カーソルあり
    public void CursorOn()
    {
        Cursor.lockState = CursorLockMode.None;
        Cursor.visible = true;
    }

    // カーソル無し
    public void CursorOff()
    {
        Cursor.lockState = CursorLockMode.Locked;
        Cursor.visible = false;
    }

    // Escapeキーでのポーズ処理　//
    public void StartPause()
    {
        // StartPause differs from Pause in two ways: it plays no cancel sound, and it leaves
        // setSoundUI as it is.
        target.SetActive(false);
        MenuUI.SetActive(false);
        panel.SetActive(true);
        foreach (var item in pauseUI)
        {
            item.SetActive(true);
        }
        foreach (var item in setSensitiveUI)
        {
            item.SetActive(false);
        }
        foreach (var item in finCheckUI)
        {
            item.SetActive(false);
        }
        foreach (var item in GoToTitleCheckUI)
        {
            item.SetActive(false);
        }
        CursorOn();
        // At timeScale 0, scaled-time waits, Invoke and physics stop. BGMManager's fade-out
        // therefore freezes, while its AISAC ramp keeps running on realtime waits.
        Time.timeScale = 0;
    }

    // ポーズメニューに戻る処理 //
    public void Pause()
    {
        PlayFalseSound();
        target.SetActive(false);
        MenuUI.SetActive(false);
        panel.SetActive(true);
        foreach (var item in pauseUI)
        {
            item.SetActive(true);
        }
        foreach (var item in setSensitiveUI)
        {
            item.SetActive(false);
        }
        foreach (var item in setSoundUI)
        {
            item.SetActive(false);
        }
        foreach (var item in finCheckUI)
        {
            item.SetActive(false);
        }
        foreach (var item in GoToTitleCheckUI)
        {
            item.SetActive(false);
        }
        CursorOn();
        Time.timeScale = 0;
    }

    // ゲーム再開 //
    public void BTG()
    {
        target.SetActive(true);
        MenuUI.SetActive(true);
        panel.SetActive(false);
        foreach (var item in pauseUI)
        {
            item.SetActive(false);
        }
        atomSource = soundMgr.GetCreatedPfCASource(pos, (int)SoundManager_01.SEType.SE_UNPAUSE);
        atomSource.Play();
        CursorOff();
        Time.timeScale = 1;
    }

    // 感度変更ページを開く
    public void SetSensitive()
    {
        PlayTrueSound();
        // Sub-pages hide only pauseUI, so they assume the menu is on its main page with the other
        // groups already hidden.
        foreach (var item in pauseUI)
        {
            item.SetActive(false);
        }
        foreach (var item in setSensitiveUI)
        {
            item.SetActive(true);
        }
    }

    // 音量変更ページを開く
    public void SetSound()
    {
        PlayTrueSound();
        foreach (var item in pauseUI)
        {
            item.SetActive(false);
        }
        foreach (var item in setSoundUI)
        {
            item.SetActive(true);
        }
    }

    // タイトルに移行するか確認
    public void GoToTitleCheck()
    {
        PlayTrueSound();
        foreach (var item in pauseUI)
        {
            item.SetActive(false);
        }
        foreach (var item in GoToTitleCheckUI)
        {
            item.SetActive(true);
        }
    }

    // タイトルに移動
    public void GoToTitle()
    {
        // BTG sets timeScale back to 1 before the scene loads. CursorOn then undoes the cursor
        // lock that BTG applies, so the title screen has a visible cursor.
        BTG();
        CursorOn();
        scenesMgr.SceneLoading(0);
    }

    // ゲームを完全に終了するか確認
    public void FinChech()
    {
        PlayTrueSound();
        foreach (var item in pauseUI)
        {
            item.SetActive(false);
        }
        foreach (var item in finCheckUI)
        {
            item.SetActive(true);
        }
    }

    // ゲーム完全終了
    public void Fin()
    {
        // Application.Quit is ignored in the Unity Editor and only closes a built player.
        Application.Quit();
    }

    //　決定音を鳴らす処理
    private void PlayTrueSound()
    {
        atomSource = soundMgr.GetCreatedPfCASource(pos, (int)SoundManager_01.SEType.SE_PAUSE_T);
        atomSource.Play();
    }

    //　キャンセル音を鳴らす処理
    private void PlayFalseSound()
    {
        atomSource = soundMgr.GetCreatedPfCASource(pos, (int)SoundManager_01.SEType.SE_PAUSE_F);
        atomSource.Play();
    }
}
