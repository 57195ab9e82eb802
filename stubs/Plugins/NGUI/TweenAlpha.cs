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
			mWidget = NGUITools.GetExisting<UIWidget>(gameObject);
			if (mWidget == null)
				mPanel = NGUITools.GetExisting<UIPanel>(gameObject);
		}
		float a = Mathf.Lerp(from, to, factor);
		if (mWidget != null)
			mWidget.alpha = a;
		else if (mPanel != null)
			mPanel.alpha = a;
	}
}
