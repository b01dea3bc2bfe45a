/*
 * Moves the object by a stored velocity each frame; it stays put until Invoke or Hit sets one.
 */
using UnityEngine;

public class DummyAttackEffect : MonoBehaviour {

	private Vector3 vDir;

	// Use this for initialization
	void Start () {
	}

	public void Invoke(Vector3 vOriginPos, bool isInvokedFromPlayer)
	{
		transform.position = vOriginPos;
		// The target is straight above, so the effect rises at 3 units/s.
		Vector3 vEnemyHalfPos = vOriginPos + new Vector3(0, 5, 0);

		vDir = vEnemyHalfPos - transform.position;
		vDir.Normalize();
		vDir *= 3.0f;

		if (isInvokedFromPlayer)
		{
			gameObject.layer = LayerMask.NameToLayer("PlayerGuardian");
		}
	}

	public void Hit(Vector3 vOriginPos, bool attackToPlayer)
	{
		// The effect starts offset, then flies through the origin at 40 units/s without stopping.
		transform.position = vOriginPos + new Vector3(3.0f, 10.0f, 3.0f);

		vDir = vOriginPos - transform.position;
		vDir.Normalize();
		vDir *= 40.0f;

		GetComponent<ParticleSystem>().startLifetime = 0.8f;

		if (attackToPlayer)
		{
			gameObject.layer = LayerMask.NameToLayer("PlayerGuardian");
		}
	}

	// Update is called once per frame
	void Update () {

		if (vDir.magnitude > 0.0f)
		{
			transform.position += (vDir * Time.deltaTime);
		}
	}

}
