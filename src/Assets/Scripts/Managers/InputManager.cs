using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// Turns the first finger (or the mouse) into the game's input signals: TouchDown(pos), HoldingDown(delta, total)
/// while it moves, one Swipe(start, total) once it has moved far enough, Release(pos), and Click(pos) for a tap.
/// A touch that starts on the UI belongs to the UI and sends none of them. Also BackButton (Escape),
/// FourFingerTouch/FiveFingerTouch, the tilt, and a modal mode while a text field is edited.
/// </summary>
public class InputManager : MonoBehaviour
{
	private const float kSwipeScreenFraction = 0.05f;

	private static InputManager _instance;

	private bool mInitialized;
	private bool mInputSelected;
	private bool mTouching;
	private bool mOnUI;
	private bool mSwiped;
	private int mFingers;
	private Vector2 mTouchStart;
	private Vector2 mLastPos;

	public static InputManager Instance
	{
		get
		{
			if (_instance == null)
			{
				GameObject obj = new GameObject("InputManager");
				DontDestroyOnLoad(obj);
				_instance = obj.AddComponent<InputManager>();
			}
			return _instance;
		}
	}

	public Vector3 InputPosition { get; private set; }
	public Vector2 LastTouch { get; private set; }
	public Vector3 LastTilt { get; private set; }
	public Vector2 Drag { get; private set; }

	public bool Initialize()
	{
		mInitialized = true;
		mInputSelected = false;
		mTouching = false;
		Drag = Vector2.zero;
		return true;
	}

	public void InputSelect()
	{
		mInputSelected = true;
		mTouching = false;
	}

	public void InputDeselect()
	{
		mInputSelected = false;
	}

	private void Update()
	{
		if (!mInitialized)
		{
			return;
		}

		LastTilt = Input.acceleration;

		if (Input.GetKeyDown(KeyCode.Escape) && !mInputSelected)
		{
			Signal.Send(SigType.BackButton);
		}

		bool down;
		Vector2 pos;
		int fingers = Input.touchCount;
		if (fingers > 0)
		{
			Touch touch = Input.GetTouch(0);
			pos = touch.position;
			down = touch.phase != TouchPhase.Ended && touch.phase != TouchPhase.Canceled;
		}
		else
		{
			pos = Input.mousePosition;
			down = Input.GetMouseButton(0);
		}
		InputPosition = new Vector3(pos.x, pos.y, 0f);

		if (fingers != mFingers)
		{
			mFingers = fingers;
			if (fingers == 4)
			{
				Signal.Send(SigType.FourFingerTouch);
			}
			else if (fingers == 5)
			{
				Signal.Send(SigType.FiveFingerTouch);
			}
		}

		if (down && !mTouching)
		{
			mTouching = true;
			mSwiped = false;
			mTouchStart = pos;
			mLastPos = pos;
			Drag = Vector2.zero;
			LastTouch = pos;
			// a selected input (an editor dialog) takes every touch as one on the UI: its drag still moves a number scroll
			mOnUI = mInputSelected || PointerInput.RaycastUI(pos) != null;
			if (!mOnUI)
			{
				Signal.Send<Vector2>(SigType.TouchDown, pos);
			}
		}
		else if (down && mTouching)
		{
			Vector2 delta = pos - mLastPos;
			mLastPos = pos;
			Drag = pos - mTouchStart;
			if (mOnUI || delta.sqrMagnitude <= 0f)
			{
				return;
			}

			Signal.Send<Vector2, Vector2>(SigType.HoldingDown, delta, Drag);
			if (!mSwiped && Drag.magnitude >= Screen.width * kSwipeScreenFraction)
			{
				mSwiped = true;
				Signal.Send<Vector2, Vector2>(SigType.Swipe, mTouchStart, Drag);
			}
		}
		else if (!down && mTouching)
		{
			mTouching = false;
			if (mOnUI)
			{
				return;
			}

			Signal.Send<Vector2>(SigType.Release, pos);
			if (!mSwiped && Drag.magnitude < Screen.width * kSwipeScreenFraction)
			{
				Signal.Send<Vector2>(SigType.Click, pos);
			}
		}
	}
}
