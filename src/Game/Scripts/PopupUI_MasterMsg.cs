/*
 * Shows a message in a top banner for five seconds, then fades it out over 0.3 seconds and closes
 * the window. A new message arriving while one is showing replaces the text and restarts the timer
 * without starting a second fade coroutine.
 */
using System.Collections;
using UnityEngine;

public class PopupUI_MasterMsg : Singleton_PrefabUI<PopupUI_MasterMsg>
{
	private UIPanel panel;

	private UILabel lb;

	private float DisplayStartTime;

	private float FontPixelSize;

	private bool bDisplay;

	private float MaxDisplayTime = 5f;

	public override void Init()
	{
		this.panel = base.transform.FindChild("AnchorTop/PnMasterMsg").GetComponent<UIPanel>();
		this.panel.alpha = 0f;
		this.lb = this.panel.transform.FindChild("LbMasterMsg").GetComponent<UILabel>();
	}

	public override void PressBackKey()
	{
	}

	public override void OnEnable()
	{
	}

	public override void OnDisable()
	{
	}

	/// <summary>
	/// Polls every 0.1 s, so the fade moves in steps. For example, 5.15 s after the start t is 0.15
	/// and alpha is 1 - 0.5 = 0.5; once t exceeds 0.3 the panel closes.
	/// </summary>
	private IEnumerator DisplayTime()
	{
		float FadeMaxTime = 0.3f;
		this.bDisplay = true;
		for (;;)
		{
			float time = Time.time - this.DisplayStartTime;
			if (this.MaxDisplayTime < time)
			{
				float t = time - this.MaxDisplayTime;
				this.panel.alpha = 1f - Mathf.Clamp(t / FadeMaxTime, 0f, 1f);
				if (FadeMaxTime < t)
				{
					this.panel.alpha = 0f;
					this.bDisplay = false;
					this.CloseWindow(true);
					yield break;
				}
			}
			yield return new WaitForSeconds(0.1f);
		}
	}

	public void InMessage(string msg)
	{
		this.OpenWindow(null);
		if (this.lb == null)
		{
			return;
		}
		this.lb.text = msg;
		this.DisplayStartTime = Time.time;
		this.panel.alpha = 1f;
		// bDisplay keeps a single coroutine running, so a later call only moves DisplayStartTime.
		if (!this.bDisplay)
		{
			base.StartCoroutine(this.DisplayTime());
		}
	}
}
