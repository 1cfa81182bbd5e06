/*
 * Draws a screen-space marker and arrow that point to the current checkpoint. Update watches
 * CheckPoint.isUpdate. When it is set, the target moves to the list head, the head's sprite is
 * shown, a sound plays and the flag is cleared. LateUpdate projects the target onto the screen
 * relative to its centre. When the target is off-screen or behind the camera, the position is
 * pulled to the edge and the arrow is turned toward it.
 */
using CriWare;
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(RectTransform))]
public class NewTarget : MonoBehaviour
{
	[SerializeField] private Transform target = null;
	[SerializeField] private Image arrow = null;
	private Camera mainCamera;
	private RectTransform rectTransform;
	[SerializeField] private CheckPoint checkPoints = null;
	[SerializeField] private SoundManager_01 soundMgr;
	private CriAtomSource atomSource;
	private bool firstMarker;

    private void Awake()
    {
        soundMgr = GameObject.Find("CRIAtom").GetComponent<SoundManager_01>();
    }

    private void Start()
	{
		mainCamera = Camera.main;
		rectTransform = GetComponent<RectTransform>();
		// Start needs a checkpoint list that is not empty, or indexing it throws.
		target = checkPoints.cubeArray[0].GetComponent<Transform>();
		firstMarker = true;
	}

    private void Update()
    {
		if (checkPoints.isUpdate)
        {
			if (checkPoints.cubeArray?.Count > 0) 
			{
				Debug.Log("1");
				target = checkPoints.cubeArray[0].GetComponent<Transform>();
				target.position = checkPoints.cubeArray[0].transform.position;
				checkPoints.cubeArray[0].GetComponentInChildren<SpriteRenderer>().enabled = true;
                // Skips the sound for the first target, which is set up at startup rather than
                // reached by the player.
                if (!firstMarker)
                {
					atomSource = soundMgr.GetCreatedPfCASource(target.position, (int)SoundManager_01.SEType.SE_CC);
					atomSource.Play();
                }
				firstMarker = false;
				checkPoints.isUpdate = false;
			}
			
        }
    }

    private void LateUpdate()
	{
        if (checkPoints.cubeArray.Count <= 0) return;
		float scaleFactor = transform.root.localScale.z;

		// Half the screen size in pixels moves the origin to the screen centre.
		Vector3 offset = 0.5f * new Vector3(Screen.width, Screen.height);

		Vector3 localTargetPos = mainCamera.WorldToScreenPoint(target.position) - offset;

		// カメラは対象の後方にある。矢印をはみ出させる
		if (localTargetPos.z < 0f)
		{
			localTargetPos.x = -localTargetPos.x;
			localTargetPos.y = -localTargetPos.y;

			// y が 0 で矢印が出たり消えたりするのを回避
			if (Mathf.Approximately(localTargetPos.y, 0f))
			{
				localTargetPos.y = -offset.y;
			}
		}

		// 矢印が画面内に収まるようにする
		Vector2 sizeDelta = 0.5f * scaleFactor * rectTransform.sizeDelta;

		// The ratio of the target's offset to the usable half-screen is taken on each axis.
		// Example: with a half-width of 960 and half a marker of 50, x = 1820 gives 1820 / 910 =
		// 2. Dividing by 2 moves x to 910, right at the edge.
		float scale = Mathf.Max(Mathf.Abs(localTargetPos.x / (offset.x - sizeDelta.x)), Mathf.Abs(localTargetPos.y / (offset.y - sizeDelta.y)));

		bool out_of_screen = 0f > localTargetPos.z || 1f < scale;

		if (out_of_screen)
		{
			localTargetPos.x /= scale;
			localTargetPos.y /= scale;
		}

		// Pixel offsets are divided by the root's scale to get canvas units.
		rectTransform.anchoredPosition = localTargetPos / scaleFactor;

		arrow.enabled = out_of_screen;

		if (out_of_screen)
		{
			// Atan2 gives 0° for a target to the right and turns counter-clockwise toward it.
			arrow.rectTransform.eulerAngles = new Vector3(0f, 0f, Mathf.Atan2(localTargetPos.y, localTargetPos.x) * Mathf.Rad2Deg);
		}
	}
}
