// Replacement for NGUI: UITweener, the base of the tweens: a factor running from 0 to 1 over duration, sampled each frame.
using System.Collections.Generic;
using UnityEngine;

public abstract class UITweener : MonoBehaviour
{
	public enum Style
	{
		Once,
		Loop,
		PingPong,
	}

	public Style style = Style.Once;
	public float duration = 1f;
	// Run on real time, so that a paused game (Time.timeScale 0) still tweens.
	public bool ignoreTimeScale = true;
	// Run when a Once tween reaches its end.
	public List<EventDelegate> onFinished = new List<EventDelegate>();

	float mFactor = 0f;
	float mAmountPerDelta = 1f;
	bool mStarted = false;
	float mLastTime;

	float amountPerDelta
	{
		get
		{
			float amount = duration > 0f ? 1f / duration : 1000f;
			return mAmountPerDelta < 0f ? -amount : amount;
		}
	}

	void Start()
	{
		Update();
	}

	void Update()
	{
		float now = ignoreTimeScale ? RealTime.time : Time.time;
		float delta = 0f;
		if (mStarted)
			delta = ignoreTimeScale ? now - mLastTime : Time.deltaTime;
		mStarted = true;
		mLastTime = now;

		mAmountPerDelta = amountPerDelta;
		mFactor += mAmountPerDelta * delta;
		if (style == Style.Loop)
		{
			if (mFactor > 1f)
				mFactor -= Mathf.Floor(mFactor);
		}
		else if (style == Style.PingPong)
		{
			if (mFactor > 1f)
			{
				mFactor = 1f - (mFactor - Mathf.Floor(mFactor));
				mAmountPerDelta = -mAmountPerDelta;
			}
			else if (mFactor < 0f)
			{
				mFactor = -mFactor;
				mFactor -= Mathf.Floor(mFactor);
				mAmountPerDelta = -mAmountPerDelta;
			}
		}

		if (style == Style.Once && (duration == 0f || mFactor > 1f || mFactor < 0f))
		{
			mFactor = Mathf.Clamp01(mFactor);
			OnUpdate(mFactor, true);
			enabled = false;
			EventDelegate.Execute(onFinished);
		}
		else
		{
			OnUpdate(mFactor, false);
		}
	}

	// Plays forward from where the tween is.
	public void Play()
	{
		mAmountPerDelta = Mathf.Abs(amountPerDelta);
		enabled = true;
		Update();
	}

	// Back to the start of the direction it plays in, the value sampled there.
	public void ResetToBeginning()
	{
		mStarted = false;
		mFactor = mAmountPerDelta < 0f ? 1f : 0f;
		OnUpdate(mFactor, false);
	}

	// Sets the tweened value for the factor (0: from, 1: to).
	protected abstract void OnUpdate(float factor, bool isFinished);
}
