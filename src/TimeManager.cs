using UnityEngine;
using System.IO;

/// <summary>
/// Counts time from scene start, and appends the stage name and clear time to a text file in the
/// working directory.
/// </summary>
public class TimeManager : MonoBehaviour
{

	[SerializeField] private string stageName;
	public bool isCleared;
	private bool is_counting; //カウントするかどうか
	private string path;
	private float timeCount; //経過した時間
	private float CrearTime;
    // Start is called before the first frame update
    void Start()
    {
		path = Directory.GetCurrentDirectory() + "/Testdate.txt";
		timeCount = 0.0f;
		isCleared = false;
		is_counting = true;
		Debug.Log(path);
    }

    // Update is called once per frame
    void Update()
    {
        if(is_counting)
        {
			// Unscaled time keeps counting while paused, so pause time is part of the clear time.
			timeCount += Time.unscaledDeltaTime;		
        }
		// Records only once: is_counting turns false here, so a later isCleared does nothing.
		if (isCleared&&is_counting)
        {
			is_counting = false;
			isCleared = false;
			CrearTime = timeCount;
			// AppendAllText creates the file if needed and keeps earlier records.
			File.AppendAllText(path, stageName + string.Format("： {0}\n", CrearTime));
        }
    }
}
