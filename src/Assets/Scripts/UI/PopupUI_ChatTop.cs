/*
 * Shows a chat message in a top-right panel that disappears after a timeout. Each InMessage resets
 * the start time and restarts the wait, but only one DisplayTime coroutine runs at a time. That
 * coroutine polls every 0.1 seconds. Once 5 seconds have passed since the latest message, it fades
 * the alpha to 0 over 0.3 seconds and then closes the window.
 */
using UnityEngine;
using System.Collections;

public class PopupUI_ChatTop : Singleton_PrefabUI<PopupUI_ChatTop> {
	private UIPanel panel;
	private UILabel lb;

	private float DisplayStartTime;
	private bool bDisplay;
	private float MaxDisplayTime = 5f;
	
	public override void Init() {
		panel = transform.FindChild("AnchorTopRight/PN_ChatTop").GetComponent<UIPanel>();
		panel.alpha = 0;
		
		lb = panel.transform.FindChild("LB_ChatTop").GetComponent<UILabel>();
	}

	public override void PressBackKey() {
	}

	public override void OnEnable() {
	}
	
	public override void OnDisable() {
	}

	private IEnumerator DisplayTime() {
		float FadeMaxTime = 0.3f;
		bDisplay = true;
		while (true) {
			float time = Time.time - DisplayStartTime;
			if (MaxDisplayTime < time) {
				float t = time - MaxDisplayTime;
				panel.alpha = 1f - Mathf.Clamp(t / FadeMaxTime, 0, 1);
				if (FadeMaxTime < t) {
					panel.alpha = 0;
					bDisplay = false;
					CloseWindow(true);
					yield break;
				}
			}
			yield return new WaitForSeconds(0.1f);
		}
	}

	public void InMessage(string msg) {
		OpenWindow();
		if (lb == null) {
			return;
		}
		lb.text = msg;

		DisplayStartTime = Time.time;
		panel.alpha = 1f;
		// If a fade is already running, the new message only moves DisplayStartTime forward, and
		// the running coroutine extends the display.
		if (!bDisplay) {	
			StartCoroutine(DisplayTime());
		}
	}
}
