/*
 * Switches the emission keyword on the eye's skinned-mesh material so the eye glows or goes dark;
 * Start fetches the renderer from the same object and clears onLight.
 */
using UnityEngine;

public class EnemyEye : MonoBehaviour
{
	public SkinnedMeshRenderer eyeRend;

	public bool onLight;

	void Start () 
	{
		eyeRend = GetComponent<SkinnedMeshRenderer>();
		onLight = false;
	}

	void Update()
	{
		
	}
	void ChangeEyeMatEmission ()
	{
		if(onLight)
			eyeRend.material.EnableKeyword("_EMISSION");
		else
			eyeRend.material.DisableKeyword("_EMISSION");
	}

	public void OnEyeMatEmission()
	{
		// Other components call this and OffEyeMatEmission, and both need Start to have filled
		// eyeRend first.
		eyeRend.material.EnableKeyword("_EMISSION");
	}

	public void OffEyeMatEmission()
	{
		eyeRend.material.DisableKeyword("_EMISSION");
	}

	void ChangeFlagEyeLight ()
	{
		if(Input.GetKeyDown(KeyCode.O))
		{
			if(onLight)
				onLight = false;
			else
				onLight = true;
		}
	}
}
