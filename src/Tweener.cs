/*
 * Animates this object's local rotation and position from their values at Awake toward fixed
 * offsets once Go is called, and Reset puts both back. A startTime of -1 marks the idle state that
 * Update checks.
 */
using UnityEngine;

public class Tweener : MonoBehaviour {

	public Vector3 anglesOffset;
	public float anglesTime;
	public Vector3 posOffset;
	public float posTime;

	public bool playOnAwake;

	Vector3 initAngles, initPos;
	float startTime = -1;

	void Awake ()
	{
		initAngles = transform.localEulerAngles;
		initPos = transform.localPosition;

		if (playOnAwake)
			Go ();
	}

	public void Go ()
	{
		startTime = Time.time;
	}

	public void Reset ()
	{
		startTime = -1;
		transform.localEulerAngles = initAngles;
		transform.localPosition = initPos;
	}

	void Update ()
	{
		if (startTime == -1)
			return;
		
		float anglesPercentDone = (Time.time - startTime) / anglesTime;
		float posPercentDone = (Time.time - startTime) / posTime;

		// Each channel runs only with a non-zero offset and a positive duration; Mathf.LerpAngle
		// takes the short way round on each axis, and once the time is up the end value is held.
		if (anglesOffset != Vector3.zero && anglesTime > 0)
		{
			// yeah this is pretty nasty
			if (anglesPercentDone < 1)
				transform.localEulerAngles = Vector3.right * Mathf.LerpAngle (initAngles.x, initAngles.x + anglesOffset.x, anglesPercentDone) +
					Vector3.up * Mathf.LerpAngle (initAngles.y, initAngles.y + anglesOffset.y, anglesPercentDone) +
					Vector3.forward * Mathf.LerpAngle (initAngles.z, initAngles.z + anglesOffset.z, anglesPercentDone);
			else
				transform.localEulerAngles = initAngles + anglesOffset;
		}

		if (posOffset != Vector3.zero && posTime > 0)
		{
			// For example, a posTime of 2 puts the position halfway after 1 second.
			if (posPercentDone < 1)
				transform.localPosition = Vector3.Lerp (initPos, initPos + posOffset, posPercentDone);
			else
				transform.localPosition = initPos + posOffset;
		}
	}

}
