/*
 * Scrolls a sibling RawImage's UV rect vertically at animationSpeed per second, wrapping y back to
 * 0 after 1.
 */
using UnityEngine;
using UnityEngine.UI;

namespace BrataRen.CityMerge
{
public class UVAnimation : MonoBehaviour {

	RawImage image;
	public float animationSpeed;

	private void Awake() {
		image = GetComponent<RawImage>();
	}
	void Update() {
		var newPos = image.uvRect;
		newPos.y += Time.deltaTime*animationSpeed;
		if (newPos.y > 1)
			newPos.y = 0;

		image.uvRect = newPos;
	}
     
}
}
