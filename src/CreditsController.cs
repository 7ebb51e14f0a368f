/*
 * Leaves the credits scene for IntroScene on any mouse press or on the gestures back event.
 */
using UnityEngine.SceneManagement;
using UnityEngine;
using Assets._Scripts.Control;

public class CreditsController : MonoBehaviour {

	void Awake()
	{
		FindObjectOfType<GesturesController>().BackListener += ChangeScreen;
	}

	void Update () {

		if (Input.GetMouseButtonDown(0)) {
			ChangeScreen();
		}
	}

	void ChangeScreen()
	{
		// GesturesController survives scene loads, so the handler is removed before leaving the
		// scene.
		FindObjectOfType<GesturesController>().BackListener -= ChangeScreen;
		SceneManager.LoadScene ("IntroScene");
	}

}
