// Replacement for NGUI: TweenAlpha, tweening the alpha of the widget or panel on its object.
using UnityEngine;

public class TweenAlpha : UITweener
{
	public float from = 1f;
	public float to = 1f;

	UIWidget mWidget;
	UIPanel mPanel;
	bool mCached = false;

	protected override void OnUpdate(float factor, bool isFinished)
	{
		if (!mCached)
		{
			mCached = true;
			UIWidget[] widgets = GetComponents<UIWidget>();
			if (widgets != null && widgets.Length > 0)
				mWidget = widgets[0];
			UIPanel[] panels = GetComponents<UIPanel>();
			if (mWidget == null && panels != null && panels.Length > 0)
				mPanel = panels[0];
		}
		float a = Mathf.Lerp(from, to, factor);
		if (mWidget != null)
			mWidget.alpha = a;
		else if (mPanel != null)
			mPanel.alpha = a;
	}
}
