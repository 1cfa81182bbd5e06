/*
 * Steers a projectile toward the object tagged Player by integrating its own velocity and position
 * each frame. Guided picks an acceleration that would close the gap within the remaining period,
 * adds random jitter while randomPeriod is positive, caps it at maxAcceleration and turns the
 * missile toward the target. The missile destroys itself on entering any trigger.
 */
using UnityEngine;

public class GuidedMissile : MonoBehaviour
{
	private GameObject player;
	[SerializeField]
	private Vector3 _forward = Vector3.forward;

	public float maxAcceleration = 100f;

	public Vector3 velocity;
	public Vector3 position;
	public float period;
	public float randomPower;
	public float randomPeriod;

	void Start()
	{
		player = GameObject.FindGameObjectWithTag("Player");
		position = transform.position;
	}

	void Update()
	{
		if (player == null)
			return;
		Guided();
	}

	public void Guided()
	{
		var acceleration = Vector3.zero;
		var target = player.transform.position - transform.position;
		var targetRotation = Quaternion.LookRotation(target, Vector3.forward);
		// The term grows with 1/period², e.g. a target 10 units ahead at zero velocity with period
		// 1 gives 30, and 100 times more at period 0.1 before the cap.
		acceleration += (target - velocity * period) * 3.0f / (period * period);	//等加速運動の計算

		if (0.0f < randomPeriod)	//ランダム要素がある場合
		{
			var randomX = Random.Range(-randomPower, randomPower);
			var randomY = Random.Range(-randomPower, randomPower);
			var randomZ = Random.Range(-randomPower, randomPower);
			acceleration += new Vector3(randomX, randomY, randomZ);
		}

		if (acceleration.magnitude > maxAcceleration)	//加速度リミットがリミットを超えている
		{
			acceleration = acceleration.normalized * maxAcceleration;
		}

		period -= Time.deltaTime;
		randomPeriod -= Time.deltaTime;
		// Holding period at 0.1 rather than letting it reach zero keeps the division above finite.
		if (period < 0.0f)	//periodが0を下回ったらリセット
		{
			period = 0.1f;
		}
		// This maps the model's _forward axis onto +Z, so after the look rotation that axis points
		// at the target.
		Quaternion rotate = Quaternion.FromToRotation(_forward, Vector3.forward);
		gameObject.transform.rotation = targetRotation * rotate;

		velocity += acceleration * Time.deltaTime;
		position += velocity * Time.deltaTime;
		this.transform.position = position;
	}

	private void OnTriggerEnter(Collider other)
	{
		Destroy(this.gameObject);

		if (other.gameObject.CompareTag("Player"))
		{
			Debug.Log("Player Hit");
		}
	}

}
