using System;
using UnityEngine;

namespace SYDEVEX
{
	// Simple class for keeping time.
	[Serializable]
	public class Timer
	{
		public Timer(float time = 1, bool autoStart = true, WrapMode wm = WrapMode.STOP)
		{
			length = time;
			running = autoStart;
			wrap = wm;
		}

		// Update must be called from an Update function for the timer to keep time.
		public void Update()
		{
			if (running)
			{
				// Uses scaled frame time, so the time scale affects the timer.
				elapsed += Time.deltaTime;

				if (reverse) {
					// While reversed, percentage runs from 1 down to 0.
					percentage = 1 - (elapsed / length);
				} else {
					percentage = (elapsed / length);
				}
				if (elapsed >= length)
				{
					Finish();
				}
			}
		}

		// Called when the timer reaches the timing length.
		private void Finish()
		{
			switch (wrap)
			{
			case WrapMode.STOP:
				running = false;
				percentage = 1;
				break;

			case WrapMode.LOOP:
				// Keeps the overshoot: a length of 1 and an elapsed time of 1.03 leave 0.03.
				elapsed -= length;
				break;

			case WrapMode.PINGPONG:
				elapsed -= length;
				reverse = !reverse;
				break;
			}

			// Runs after the wrap, and once per cycle for LOOP and PINGPONG.
			if (onFinish != null)
			{
				onFinish();
			}
		}

		// Resets the timer and causes it to start counting again.
		public void Start()
		{
			// Does not reset the PINGPONG direction.
			elapsed = 0;
			percentage = 0;
			running = true;
		}

		// Stops the timer from counting, but preserves the time
		// elapsed. (Useful for pausing)
		public void Stop()
		{
			running = false;
		}

		public delegate void FinishDelegate();

		public float length = 1;

		[HideInInspector]
		public float elapsed = 0;

		[HideInInspector]
		public float percentage = 0;

		[HideInInspector]
		public bool running = false;

		public WrapMode wrap = WrapMode.STOP;

		private bool reverse = false;

		public FinishDelegate onFinish;

		public enum WrapMode { STOP, LOOP, PINGPONG };
	}
}
