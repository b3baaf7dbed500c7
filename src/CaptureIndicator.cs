/*
 * Animates a "+ N" capture label. start sets the text, the two positions and an optional delay.
 * update is not Unity's Update, so its owner must call it each frame. Once the delay finishes it
 * activates the object, then moves and scales it along the two curves over m_duration seconds
 * before hiding it.
 */
using UnityEngine;

public class CaptureIndicator : MonoBehaviour {
	public bool m_started;
	public float m_age;
	public AnimationCurve m_transition = new AnimationCurve();
	public AnimationCurve m_scale = new AnimationCurve();
	public Vector3 m_start = Vector3.zero;
	public Vector3 m_end = Vector3.zero;
	public float m_duration = 1f;
	public TextMesh m_textMesh;
	public Alarm m_delay = new Alarm();
	
	public void start(int captureCount, Vector3 start, Vector3 end, float delay = 0f){
		m_textMesh.text = "+ " + captureCount;
		m_start = start;
		m_end = end;
		m_started = false;
		m_age = 0f;
		// Applies the scale curve's value at time 0 so the label already has its starting size
		// while the delay runs.
		transform.localScale = Vector3.Lerp(Vector3.zero, Vector3.one, m_scale.Evaluate(0f));
		m_delay.start(delay);
	}

	public void update () {
		m_delay.step();
		if(m_delay.isFinished()){
			gameObject.SetActive(true);
			m_started = true;
		}
		if(m_started){
			m_age += Time.deltaTime;
			if(m_age > m_duration){
				m_started = false;
				m_age = m_duration;
				gameObject.SetActive(false);
			} else {
				// alpha runs from 0 to 1 over the animation; for example, with m_duration 1 and
				// m_age 0.25, both curves are sampled at 0.25.
				float alpha = m_age / m_duration;
				float bezier = m_transition.Evaluate(alpha);
				Vector3 pos = Vector3.Lerp(m_start, m_end, bezier);
				transform.position = pos;
				float scale = m_scale.Evaluate(alpha);
				Vector3 scaling = Vector3.one * scale;
				transform.localScale = scaling;
			}
		}
	}
}
