/*
 * Fades this object's Image out and back in, repeating endlessly.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;

public class BlinkController : MonoBehaviour {

	public float speed = 0.5f;

	// Use this for initialization
	void Start () {
		// SetLoops -1 repeats forever; Yoyo reverses direction each cycle.
		GetComponent<Image> ().DOFade (0.0f, speed).SetLoops (-1, LoopType.Yoyo);
	}

}
