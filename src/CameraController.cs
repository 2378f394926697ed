/*
 * Makes the rig follow the player and adds timed shake. FixedUpdate finds a Player when no target
 * is set and jitters the camera's local position while the shake timer runs, and LateUpdate moves
 * the rig onto the target after the frame's other movement.
 */
using UnityEngine;

public class CameraController : MonoBehaviour
{
	[SerializeField]
	public Transform target;
	public Transform cameraTransform;
	
	float shakeTimer;
	float shakeAmplitude;

	void Awake()
    {
		cameraTransform = Camera.main.transform;
		DataHolder.Instance.cameraController = this;
    }

	void FixedUpdate()
	{
		if (target == null)
		{
			Player plyr = FindObjectOfType<Player>();
			if (plyr != null)
			{
				target = plyr.transform;
			}
		}
		if (shakeTimer > 0)
		{
			cameraTransform.localPosition = new Vector3(Random.Range(-shakeAmplitude, shakeAmplitude),
				Random.Range(-shakeAmplitude, shakeAmplitude), -10.0f);
			shakeTimer -= Time.fixedDeltaTime;
			if (shakeTimer <= 0)
			{
				shakeTimer = 0;
				// Puts the camera back to the centre at its fixed -10 depth once the shake ends.
				cameraTransform.localPosition = new Vector3(0.0f, 0.0f, -10.0f);
			}
		}
	}

	void LateUpdate()
	{
		if (target == null)
			return;

		this.transform.position = target.position;
	}

	public void ShakeCamera(float duration, float amplitude)
	{
		shakeAmplitude = amplitude;
		shakeTimer = duration;
	}
}
