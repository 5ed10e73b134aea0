/*
 * Keeps the camera near an offset in the target's local frame, easing toward it and turning toward
 * an aim point offset the same way.
 */
using UnityEngine;

public class FollowCam : MonoBehaviour
{
	public Transform target;
	public Vector3 aimOffset;
	public Vector3 positionOffset;

	public float translateSmooth = 0.12f;
	public float rotateSmooth = 0.9f;

	Vector3 pvel = Vector3.zero;

	void Start()
	{
		transform.position = target.position + target.rotation * positionOffset;
		transform.LookAt(target.position + target.rotation * aimOffset);
	}

	void LateUpdate()
	{
		Vector3 position = target.position + target.rotation * positionOffset;
		Vector3 aim = target.position + target.rotation * aimOffset;

		// Aim uses the current camera position, before this frame's move.
		Quaternion rotation = Quaternion.LookRotation(aim-transform.position);

		transform.position = Vector3.SmoothDamp(transform.position, position, ref pvel, translateSmooth);
		// rotateSmooth is a per-frame Slerp fraction, not a time.
		transform.rotation = Quaternion.Slerp(transform.rotation, rotation, rotateSmooth);
	}
}
