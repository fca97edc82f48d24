/*
 * Shakes the object for a set time with a coroutine that adds a random x and y offset each frame,
 * keeps z, and then returns the object to where it started.
 */
using System.Collections;
using UnityEngine;

public class CameraShakeBehaviour : MonoBehaviour {

	private Coroutine m_shakeCorotine;
	private Vector3 m_origPos;

	public void StartShake(float intensity = 0.05f, float time = 0.5f)
	{
		// A running shake is stopped and the object is moved back to its saved position, so the
		// new shake starts from rest.
		if (m_shakeCorotine != null)
		{
			StopCoroutine(m_shakeCorotine);
			m_shakeCorotine = null;
			transform.position = m_origPos;
		}

		m_shakeCorotine = StartCoroutine(shake(intensity, time));
	}

	IEnumerator shake(float intensity, float targTime)
	{
		var time = 0f;
		var origPos = m_origPos = transform.position;
		while (time < targTime)
		{
			time += Time.deltaTime;
			var offset = Random.insideUnitSphere * intensity;
			var v = origPos + offset;
			v.z = origPos.z;
			transform.position = v;
			yield return null;
		}
		transform.position = origPos;
		m_shakeCorotine = null;
	}
}
