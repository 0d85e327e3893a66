using UnityEngine;
using System;

public class CountdownTimer
{
	private float startDuration;
	private float timeAtLastUpdate;
	private float remainingDuration;

	private bool started;

	public CountdownTimer(float duration)
	{
		this.startDuration = duration;
		// startDuration is assigned first because the setter clamps against it.
		this.RemainingSeconds = this.startDuration;
	}

	public float TotalDuration
	{
		get { return this.startDuration; }
	}

	/// <summary>
	/// Gets the remaining number of seconds left in the countdown.
	/// </summary>
	/// <value>The remaining seconds.</value>
	public float RemainingSeconds
	{
		get { return remainingDuration; }
		private set 
		{
			remainingDuration = value;

			if (remainingDuration < 0.0f)
			{
				remainingDuration = 0.0f;
			}
			else if (remainingDuration > this.startDuration)
			{
				remainingDuration = this.startDuration;
			}
		}
	}

	/// <summary>
	/// Gets the remaining time left in the countdown.
	/// </summary>
	/// <value>The remaining duration.</value>
	public TimeSpan RemainingDuration
	{
		// The value is split into whole seconds and milliseconds, e.g. 2.75 gives 2 s and 750 ms.
		get { return new TimeSpan(0, 0, 0, (int)RemainingSeconds, (int)((RemainingSeconds % 1f) * 1000)); }
	}

	/// <summary>
	/// Gets a value indicating whether the countdown is finished.
	/// </summary>
	/// <value><c>true</c> if finished; otherwise, <c>false</c>.</value>
	public bool Finished
	{
		// Exact comparison works because the setter clamps negatives to 0.
		get { return this.RemainingSeconds == 0.0f; }
	}

	/// <summary>
	/// Gets a value indicating whether the countdown is currently running.
	/// </summary>
	/// <value><c>true</c> if is running; otherwise, <c>false</c>.</value>
	public bool IsRunning
	{
		get { return started; }
	}

	/// <summary>
	/// Starts the countdown.
	/// </summary>
	public void Start()
	{
		started = true;
		// Resetting the reference time means the Update call below subtracts nothing.
		timeAtLastUpdate = Time.time;
		this.Update();
	}

	/// <summary>
	/// Restarts the countdown.  This will reset the number of remaining seconds to
	/// the countdown duration.
	/// </summary>
	public void Restart()
	{
		// The reset must come before Start, because Start's Update would otherwise count down from
		// the old value.
		RemainingSeconds = startDuration;
		this.Start();
	}

	/// <summary>
	/// Updates the countdown based on the change in Unity time since the last update.
	/// This will only be executed after Start has been called.
	/// </summary>
	/// <returns><c>true</c> if the countdown has reached zero.</returns>
	public bool Update()
	{
		if (started)
		{
			
			// Compute the actual elapsed time between the last update and now
			// in case we're in slo-mo, for example.
			float elapsed = Time.time - timeAtLastUpdate;
			
			// Time.time follows Time.timeScale, so the countdown slows or stops with game time.
			this.RemainingSeconds -= elapsed;
			timeAtLastUpdate = Time.time;

			if (Finished)
			{
				return true;
			}
			else
			{
				return false;
			}
		}

		return false;
	}
}
