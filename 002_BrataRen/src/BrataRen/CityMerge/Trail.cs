/*
 * Flies a particle trail from a start to an end point over a given duration. The path is a
 * straight interpolation with a sideways sine bulge on x. On arrival it fires an explosion ring,
 * then hides the explosion and the whole object after destroyDelay seconds. Move starts a flight
 * and Update drives it each frame.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace BrataRen.CityMerge
{
public class Trail : MonoBehaviour {

	[SerializeField] float destroyDelay;
	[Header("Trail particles")]
	[SerializeField] ParticleSystem trailHead;
	[SerializeField] ParticleSystem trailTail;
	[Header("End explosion particles")]
	[SerializeField] GameObject explosionParent;
	[SerializeField] ParticleSystem explostionRing;

	Vector3 startPos;
	Vector3 endPos;
	float duration;

	const float maxAmplitude = 2f;

	/// <summary>
	/// Starts at 1 with the trail frozen, so Update does nothing until Move resets it to 0.
	/// </summary>
	float timeCounter = 1f;

	bool freezeTrail = true;

	float direction {
		get {
			float delta = startPos.x - endPos.x;
			return Mathf.Sign (delta);
		}
	}

	float deltaX {
		get {			
			float delta = (startPos.x - endPos.x);
			return Mathf.Clamp (Mathf.Abs (direction * maxAmplitude - direction * delta), 0f, maxAmplitude);
		}
	}

	float deltaY {
		get {
			return Mathf.Clamp01(Mathf.Abs(startPos.y - endPos.y)) * maxAmplitude;					
		}
	}

	float amplitude {
		get {
			// Example: start (3,0) and end (2,5) give direction 1, deltaX |2 - 1| = 1 and deltaY
			// clamp01(5) * 2 = 2, so the amplitude is 1 * (2 - 0.5) = 1.5 units of peak x offset.
			return direction * (deltaY - deltaX / 2);
		}
	}
		
	// Main call
	public void Move (Vector3 startPos, Vector3 endPos, float duration) {
		this.startPos = startPos;
		this.endPos = endPos;
		this.duration = duration;
		transform.position = startPos;
		timeCounter = 0f;
		trailHead.Play ();
		trailTail.Play ();
		freezeTrail = false;
	}

	void Update () {
		if (freezeTrail) return;
		// Position is still computed on this final frame. Both Lerp calls clamp t to 1, so the
		// trail lands exactly on endPos, with the sine at 180 degrees adding nearly zero.
		if (timeCounter > 1f)
		{
			freezeTrail = true;
			explosionParent.SetActive (true);
			explostionRing.Play ();				
			StartCoroutine (DelayCleanup ());
		}
		// Sin curve from 0 to 180 and back
		float angle = Mathf.Lerp (0f, 180f, timeCounter) * Mathf.Deg2Rad;
		// This gives a height component from 0 to 1 and back.
		float height = amplitude * Mathf.Sin (angle);
		// Calculate the position as Lerped result + the height component
		transform.position = Vector3.Lerp (startPos, endPos, timeCounter) + new Vector3 (height, 0, 0);

		// Advancing by deltaTime / duration makes the flight last duration seconds. A zero
		// duration makes the step infinite, so the flight ends on the next frame.
		timeCounter += Time.deltaTime / duration;
	}

	IEnumerator DelayCleanup () {
		yield return new WaitForSeconds (destroyDelay);
		explosionParent.SetActive (false);
		gameObject.SetActive (false);
	}
}
}
