/*
 * Turns arrow keys, touch swipes and device tilt into one-frame left, right, up and down flags
 * that other components read through CurrentInputData. Each Update clears the flags, then the
 * gyroscope path either supplies rotation or tilt input and ends the frame, or falls through to
 * swipe detection and arrow keys. A nested tracker counts inputs and their timing for optional
 * console logging.
 */
using UnityEngine;

public class PlayerInput : MonoBehaviour
{
	/// <summary>
	/// Rewritten every frame, so readers see only the last Update's input; UsesGyroscope tells them
	/// to read GyroscopeRotation.
	/// </summary>
	public class InputData
	{
		public bool InputLeft;
		public bool InputRight;
		public bool InputUp;
		public bool InputDown;
		public bool UsesGyroscope;
		public Vector3 GyroscopeRotation = new Vector3 ();

		public void Reset ()
		{
			InputLeft = InputRight = InputUp = InputDown = UsesGyroscope = false;
			GyroscopeRotation = Vector3.zero;
		}
	}

	private class Analytics
	{
		public float LastInputTime { get; private set; }
		public float DeltaTime { get; private set; }
		public int AllInputsCount { get { return InputLeftCount + InputRightCount + InputUpCount + InputDownCount; } }

		public int InputLeftCount { get; private set; }
		public int InputRightCount { get; private set; }
		public int InputUpCount { get; private set; }
		public int InputDownCount { get; private set; }

		bool hasNewData;

		public void AddLeftInput ()
		{
			InputLeftCount += 1;
			UpdateTimings ();
		}
		public void AddRightInput ()
		{
			InputRightCount += 1;
			UpdateTimings ();
		}
		public void AddUpInput ()
		{
			InputUpCount += 1;
			UpdateTimings ();
		}
		public void AddDownInput ()
		{
			InputDownCount += 1;
			UpdateTimings ();
		}

		public void LogToConsole ()
		{
			if (hasNewData)
			{
				Debug.LogFormat ("(Time):{6} - (T):{0} - (U):{1} - (R):{2} - (D):{3} - (L):{4} - (Delta):{5}",
					                AllInputsCount, InputUpCount, InputRightCount, InputDownCount, InputLeftCount, DeltaTime, LastInputTime);
				hasNewData = false;
			}
		}

		void UpdateTimings ()
		{
			// Gap since the previous input; the first input's gap is measured from time zero
			// because LastInputTime starts at 0.
			DeltaTime = Time.time - LastInputTime;
			LastInputTime = Time.time;
			hasNewData = true;
		}
	}

	public InputData CurrentInputData {
		get {
			return data;
		}
	}

	public SynoNix.GyroscopeHelper GyroHelper { get { return gyroHelper; } }

	[SerializeField]
	private bool showAnalytics;
	[SerializeField]
	[Tooltip ("Variable is % of the width screen")]
	float minSwipeScreenPercent = 5f;
	[SerializeField]
	private float maxSwipeTime = 0.5f;
	[SerializeField]
	private float gyroscopeManualRotationIncrement = 0.5f;
	[SerializeField]
	private float accelerometerThreshold = 0.3f;

	Vector2 fingerStartPos = Vector2.zero;
	float minSwipeWidthDist;
	float minSwipeLengthDist;
	float fingerStartTime;
	bool isSwiping;
	bool useGyroscopeInput;
	/// <summary>
	/// Set after a tilt fires a lane input; further tilt is ignored until the device returns near
	/// level.
	/// </summary>
	bool waitAccelerometerStandsUp;

	InputData data = new InputData ();
	Analytics analytics = new Analytics ();
	readonly SynoNix.GyroscopeHelper gyroHelper = new SynoNix.GyroscopeHelper ();

	/// <summary>
	/// Only re-enables; flags cleared by Deactivate stay cleared until the next Update fills them.
	/// </summary>
	public void Reset ()
	{
		Activate ();
	}

	void Awake ()
	{
		// Converts the percent to pixels; a 1080-pixel-wide screen at 5 percent needs a 54-pixel
		// horizontal swipe.
		minSwipeWidthDist = Screen.width / 100f * minSwipeScreenPercent;
		minSwipeLengthDist = Screen.height / 100f * minSwipeScreenPercent;
	}

	void Update ()
	{
		// Cleared each frame so a key press or swipe counts for exactly one frame.
		data.InputLeft = false;
		data.InputRight = false;
		data.InputDown = false;
		data.InputUp = false;
		data.UsesGyroscope = useGyroscopeInput;

		// When the gyroscope or accelerometer path handles the frame, swipes, arrow keys and
		// analytics logging are all skipped.
		if (HandleGyroscope ())
		{
			return;
		}

		DetectSwipe ();

		if (Input.GetKeyDown (KeyCode.LeftArrow))
		{
			data.InputLeft = true;
			analytics.AddLeftInput ();
		}
		if (Input.GetKeyDown (KeyCode.RightArrow))
		{
			data.InputRight = true;
			analytics.AddRightInput ();
		}
		if (Input.GetKeyDown (KeyCode.UpArrow))
		{
			data.InputUp = true;
			analytics.AddUpInput ();
		}
		if (Input.GetKeyDown (KeyCode.DownArrow))
		{
			data.InputDown = true;
			analytics.AddDownInput ();
		}
		if (showAnalytics)
		{
			analytics.LogToConsole ();
		}
	}

	public void ToggleGyroscope (bool is_enabled)
	{
		useGyroscopeInput = is_enabled;
		if (is_enabled)
		{
			gyroHelper.Enable ();
		}
		else
		{
			gyroHelper.Disable ();
		}
	}

	public void Activate ()
	{
		enabled = true;
	}

	public void Deactivate ()
	{
		// Disabling stops Update, so the flags must be cleared here or the last frame's input
		// would stay set.
		enabled = false;
		data.Reset ();
	}

	bool HandleGyroscope ()
	{
		if (!useGyroscopeInput)
		{
			return false;
		}

		if (gyroHelper.CanUseGyroscope)
		{
			// In debug builds the arrow keys steer the manual rotation offset, since they never
			// reach the key checks on this path.
			if (Debug.isDebugBuild)
			{
				if (Input.GetKey (KeyCode.RightArrow))
				{
					gyroHelper.ManualRotation.z -= gyroscopeManualRotationIncrement;
				}
				else if (Input.GetKey (KeyCode.LeftArrow))
				{
					gyroHelper.ManualRotation.z += gyroscopeManualRotationIncrement;
				}
			}

			Quaternion rot = gyroHelper.GetCorrectedRotation ();
			data.GyroscopeRotation = rot.eulerAngles;
			return true;
		}

		if (!gyroHelper.CanUseAccelerometer)
		{
			return false;
		}

		Vector3 acceleration = Input.acceleration;

		// A zero vector means no accelerometer reading this frame, so swipes and keys take over.
		if (acceleration.sqrMagnitude == 0.0f)
		{
			return false;
		}

		if (waitAccelerometerStandsUp)
		{
			if (Mathf.Abs (acceleration.x) <= 0.1f)
			{
				waitAccelerometerStandsUp = false;
			}
			return true;
		}

		// With threshold 0.3, x = -0.4 gives left and x = 0.2 gives nothing, yet the frame still
		// counts as handled.
		if (acceleration.x < -accelerometerThreshold)
		{
			data.InputLeft = true;
			waitAccelerometerStandsUp = true;
		}
		else if (acceleration.x > accelerometerThreshold)
		{
			data.InputRight = true;
			waitAccelerometerStandsUp = true;
		}

		return true;
	}

	/// <summary>
	/// One swipe per touch: isSwiping is cleared once a direction fires, so the rest of the drag is
	/// ignored until a new touch begins; all touches share this one flag.
	/// </summary>
	private void DetectSwipe ()
	{
		if (Input.touchCount > 0)
		{
			foreach (Touch touch in Input.touches)
			{
				switch (touch.phase)
				{
					case  TouchPhase.Began:/* this is a new touch */
						isSwiping = true;
						fingerStartTime = Time.time;
						fingerStartPos = touch.position;
						break;

					case TouchPhase.Canceled:/* The touch is being canceled */
						isSwiping = false;
						break;

					case TouchPhase.Moved:
						float gestureTime = Time.time - fingerStartTime;
						Vector2 currentSwipe = touch.position - fingerStartPos;

						// Only movements within maxSwipeTime of touch-down count, so slow drags
						// never fire.
						if ((isSwiping) && (gestureTime < maxSwipeTime))
						{
							if (Mathf.Abs (currentSwipe.y) > minSwipeLengthDist || Mathf.Abs (currentSwipe.x) > minSwipeWidthDist)
							{
								Vector2 dir = Vector2.zero;

								// The dominant axis is picked by screen fraction: on 1080 by 1920,
								// a (100, 150) swipe gives 0.093 against 0.078, so it is a right
								// swipe.
								if (Mathf.Abs (currentSwipe.x / Screen.width) > Mathf.Abs (currentSwipe.y / Screen.height))
								{
									dir = Vector2.right * Mathf.Sign (currentSwipe.x);
								}
								else
								{
									dir = Vector2.up * Mathf.Sign (currentSwipe.y);
								}
								if (dir.x != 0)
								{
									if (dir.x > 0)
									{
										data.InputRight = true;
										isSwiping = false;
										analytics.AddRightInput ();

									}
									else
									{
										data.InputLeft = true;
										isSwiping = false;
										analytics.AddLeftInput ();
									}
								}
								else if (dir.y != 0)
								{
									if (dir.y > 0)
									{
										data.InputUp = true;
										isSwiping = false;
										analytics.AddUpInput ();
									}
									else
									{
										data.InputDown = true;
										isSwiping = false;
										analytics.AddDownInput ();
									}
								}
							}
						}
						break;
				}
			}
		}
	}
}
