using UnityEngine;

/// <summary>
/// Moves Time.timeScale towards a target at a given speed (time scale units per real second), on
/// unscaled time so it can also leave a frozen game. A speed of zero or less sets it at once.
/// </summary>
public class TimeScaleManager : MonoBehaviour
{
	public static TimeScaleManager Instance { get; private set; }

	private float targetTimeScale = 1.0f;
	private float lerpSpeed;
	private bool isLerping;
	private System.Action onLerpEnded;

	protected void Awake()
	{
		TimeScaleManager.Instance = this;
	}

	protected void Update()
	{
		// The pause owns the time scale until the game resumes.
		if (!this.isLerping || (GameManager.Instance != null && GameManager.Instance.State.Value == GameState.Paused))
		{
			return;
		}

		float step = this.lerpSpeed * Time.unscaledDeltaTime;
		float delta = this.targetTimeScale - Time.timeScale;
		if (Mathf.Abs(delta) <= step)
		{
			EndLerp();
		}
		else
		{
			Time.timeScale += Mathf.Sign(delta) * step;
		}
	}

	public void LerpTimeScale(float target_time_scale, float speed, System.Action on_ended = null)
	{
		// A lerp replaced by a new one counts as ended, so whoever waits on it goes on.
		System.Action replaced_on_ended = this.isLerping ? this.onLerpEnded : null;

		this.targetTimeScale = Mathf.Max(0.0f, target_time_scale);
		this.lerpSpeed = speed;
		this.onLerpEnded = on_ended;
		this.isLerping = true;

		if (replaced_on_ended != null)
		{
			replaced_on_ended();
		}

		if (speed <= 0.0f)
		{
			EndLerp();
		}
	}

	private void EndLerp()
	{
		Time.timeScale = this.targetTimeScale;
		this.isLerping = false;

		System.Action on_ended = this.onLerpEnded;
		this.onLerpEnded = null;
		if (on_ended != null)
		{
			on_ended();
		}
	}
}
