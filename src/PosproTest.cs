using UnityEngine;
using UnityEngine.Rendering;
using UnityEngine.Rendering.Universal;

public class PosproTest : MonoBehaviour
{
	// ブラーとか色々やるぜプロパティ
	[SerializeField]
	Volume volume;

	// ポストプロセスですよWithブラーの主体
	Vignette vignette;

	// ブレ機能コンポーネント
	MotionBlur motion;

	DepthOfField depthOfField;

	// カメラプロパティ
	Camera camera;

	// 今はブラーだす機能起動中か否か
	bool kidounow = false;

	// Use this for initialization
	void Start () 
	{
		// If the profile lacks an override the field stays null and the on and off methods fail.
		volume.profile.TryGet(out vignette);
		volume.profile.TryGet(out motion);
		volume.profile.TryGet(out depthOfField);
	}
	
	// Update is called once per frame
	void Update () 
	{
		
	}

	// ブラーかける機能のOnと記載のメソッド
	public void PowerUpEffectOn()
	{
		vignette.active = true;
		kidounow = true;
	}

	// ブラー機能おしまいメソッド
	public void PowerUpEffectOff()
	{
		vignette.active = false;
		kidounow = false;
	}

}
