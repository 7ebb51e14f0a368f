using UnityEngine;

namespace Assets._Scripts.Control {
	public class GesturesController : MonoBehaviour {

		/// <summary>
		/// A press of the pointer raises SwipeListener with Tap, and a classified drag raises it
		/// again with its direction.
		/// </summary>
		public delegate void SwipeAction(SwipeDirection direction);
		public delegate void ClickAction();
		public delegate void BackAction();

		public event SwipeAction SwipeListener;
		public event ClickAction ClickListener;
		public event BackAction BackListener;

		[System.NonSerialized]
		private SwipeDirection _swipeDirection;

		/// <summary>
		/// Set in the inspector as a percentage of a quarter of the screen height. Awake converts
		/// it to pixels in place.
		/// </summary>
		[SerializeField] private float _minDelta;

		private Vector2 _touchPosition;
		private Vector3 mousePosition;
		private bool _checkInput;
		private bool _isTouchDown;

		private float _lastHorizontalAxis;
		private float _lastVerticalAxis;

		private bool _isTouchTap;

		void Awake ()
		{
			DontDestroyOnLoad (gameObject);
			// For example, a 1080-pixel-tall screen and an inspector value of 20 give 1080 / 4 *
			// 20 / 100 = 54 pixels. The field is overwritten, so it holds pixels from here on.
			_minDelta = Screen.height / 4f * _minDelta / 100f;
		}

		private void Update ()
		{
			// Tap marks "no swipe this frame", so the dispatch below stays silent unless
			// SetSwipeDirection changes it.
			_swipeDirection = SwipeDirection.Tap;

			if(Input.GetMouseButtonDown(0) && SwipeListener != null)
			{
				SwipeListener(SwipeDirection.Tap);
			}

			if(Input.GetMouseButtonDown(0))
			{
				mousePosition = Input.mousePosition;
				_checkInput = true;
			}
			// mousePosition is refreshed every frame, so offset is the movement since the last
			// frame, not since the press. A drag must move at least _minDelta pixels within one
			// frame to count.
			if(Input.GetMouseButton(0) && _checkInput == true)
			{
				Vector3 offset = Input.mousePosition - mousePosition;
				mousePosition = Input.mousePosition;
				if(offset.magnitude >= _minDelta)
				{
					SetSwipeDirection(offset);
					// Clearing the flag limits each press to one swipe until the button is pressed
					// again.
					_checkInput = false;
				}
			}

			if (Input.GetButtonDown ("Click") && ClickListener != null)
			{
				ClickListener ();
			}

			if(Input.GetButtonDown("Back") && BackListener != null)
			{
				BackListener();
			}

			if (_swipeDirection != SwipeDirection.Tap   && SwipeListener != null && SwipeListener != null) {
				SwipeListener (_swipeDirection);
			} 

//			DEBUG KEYDOWN
			if (Input.GetKeyDown (KeyCode.LeftArrow))
			{
				if (SwipeListener != null) {
					SwipeListener (SwipeDirection.Left);
				}
			} 
			else if (Input.GetKeyDown (KeyCode.RightArrow)) 
			{
				if (SwipeListener != null) {
					SwipeListener (SwipeDirection.Right);
				}
			} 
			else if (Input.GetKeyDown (KeyCode.DownArrow)) 
			{
				if (SwipeListener != null) {
					SwipeListener (SwipeDirection.Down);
				}
			} 
			else if (Input.GetKeyDown (KeyCode.UpArrow))
			{
				if (SwipeListener != null) {
					SwipeListener (SwipeDirection.Up);
				}
			}
		}

		/// <summary>
		/// Before classifying, the vector is rotated 15 degrees (PI/12) clockwise, which moves the
		/// borders between directions. For example, (100, 100) has atan 45 degrees, minus 15 gives
		/// 30 degrees, so cos 0.87 beats sin 0.5 and the swipe is Right. For (-100, 100), -45 - 15
		/// + 180 = 120 degrees, so sin 0.87 wins and the swipe is Up. A zero x gives an infinite
		/// ratio, whose atan is plus or minus 90 degrees.
		/// </summary>
		private void SetSwipeDirection(Vector3 delta)
		{
			float angle = Mathf.Atan (delta.y / delta.x) - Mathf.PI / 12;
			if (delta.x < 0)
				angle = angle + Mathf.PI;

			delta.x = (delta.magnitude * Mathf.Cos (angle));
			delta.y = (delta.magnitude * Mathf.Sin (angle));

			if (Mathf.Abs (delta.x) > Mathf.Abs (delta.y)) 
			{
				if (delta.x > 0) 
				{
					_swipeDirection = SwipeDirection.Right;
				}else if (delta.x < 0) 
				{
					_swipeDirection = SwipeDirection.Left;
				}

			} else if (delta.y > 0) 
			{
				_swipeDirection = SwipeDirection.Up;
			} else if (delta.y < 0) 
			{
				_swipeDirection = SwipeDirection.Down;
			}


		}


	}

}
