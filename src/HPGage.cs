/*
 * Drives a two-layer health bar: the green image jumps to the new fill ratio while a DOTween tween
 * slides the red image down from the old one. Each method reads health from the object given to
 * its setter.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using Cinemachine;

public class HPGage : MonoBehaviour
{
	[SerializeField]
	Image GreenGage;

	[SerializeField]
	Image RedGage;

	Pinos pinos;

	// ピノスの情報
	protected PStatus pStatus;
	//--------------
	// プロトタイプ用
	//--------------

	Tween redGageTween;

	[SerializeField]
	void Start ()
	{
	}

	void Update ()
	{
	}

	public void GaugeReduction(float reducationValue, float time = 1)
	{
		// Both ratios use life before the damage, e.g. life 80, max 100, damage 20 gives 0.8 to
		// 0.6.
		float valueFrom = pinos.life / pinos.maxLife;
		float valueTo = (pinos.life - reducationValue) / pinos.maxLife;

		GreenGage.fillAmount = valueTo;

		// Killing the previous tween stops two tweens writing RedGage at once.
		if (redGageTween != null)
		{
			redGageTween.Kill();
		}
		redGageTween = DOTween.To (
			() => valueFrom,
			x => RedGage.fillAmount = x,
			valueTo,
			time);
	}

	public void PinosGaugeReduction(float reducationValue, float time = 1)
	{
		float valueFrom = pStatus._life / pStatus.maxLife;
		float valueTo = (pStatus._life - reducationValue) / pStatus.maxLife;

		GreenGage.fillAmount = valueTo;

		if (redGageTween != null)
		{
			redGageTween.Kill();
		}
		redGageTween = DOTween.To (()=> valueFrom, x => RedGage.fillAmount = x, valueTo, time);
	}
	public void SetPlayer(Pinos pinos)
	{
		this.pinos = pinos;
	}

	public void SetPinos(PStatus pStatus)
	{
		this.pStatus = pStatus;
	}
}
