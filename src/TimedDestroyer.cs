/*
 * Destroys its game object once a delay has passed since the timer started, either at once or
 * after shrinking it to zero scale over about shrinkTime seconds.
 */
using UnityEngine;

public class TimedDestroyer : MonoBehaviour {

	public bool startTimerOnAwake;
	public float time;
	public bool doShrink;
	/// <summary>
	/// -1 means no timer is running, so Update does nothing until startTimer runs.
	/// </summary>
	private float startTime = -1;
	private float shrinkTime = 0.2f;
	private Vector3 shrinkVector;

	public void Awake() {
		if (startTimerOnAwake) {
			startTimer();
		}
	}

	public void OnEnable() {
		if (startTimerOnAwake) {
			startTimer();
		}
	}

	public void startTimer(float time, bool doShrink = false){
		this.time = time;
		this.doShrink = doShrink;
		startTimer();
	}
	public void startTimer(){
		startTime = Time.time;
		// The x scale divided by shrinkTime sets the shrink rate, e.g. x of 2 gives 10 per second,
		// reaching zero in 0.2 seconds.
		shrinkVector = Vector3.one * (1/shrinkTime) * gameObject.transform.localScale.x;
	}
	void Update () {
		if (startTime != -1 && Time.time > startTime + time) {
			if(doShrink){
				gameObject.transform.localScale -= shrinkVector * Time.deltaTime;
				if(gameObject.transform.localScale.x <= 0){
					destroy ();
				}
			}else{
				destroy ();
			}
		}
	}

	void destroy(){
		Destroy (gameObject);
	}
}
