// Replacement for NGUI: UITextList, a label showing the last paragraphs added to it, as many as fit.
using System.Collections.Generic;
using System.Text;
using UnityEngine;

public class UITextList : MonoBehaviour
{
	public UILabel textLabel;
	// The most paragraphs kept; older ones are dropped.
	public int paragraphHistory = 50;

	List<string> mParagraphs = new List<string>();

	// A list given no label shows on the label below it, as UIInput finds its label.
	void Awake()
	{
		if (textLabel == null)
			textLabel = GetComponentInChildren<UILabel>();
	}

	public virtual void Add(string text)
	{
		Add(text, true);
	}

	// Keeps the paragraph (dropping the oldest past paragraphHistory) and, when asked, shows the
	// newest paragraphs on the label, as many lines of them as the label holds.
	protected void Add(string text, bool updateVisible)
	{
		mParagraphs.Add(text);
		while (mParagraphs.Count > Mathf.Max(paragraphHistory, 1))
			mParagraphs.RemoveAt(0);
		if (updateVisible)
			UpdateVisibleText();
	}

	public void Clear()
	{
		mParagraphs.Clear();
		UpdateVisibleText();
	}

	void UpdateVisibleText()
	{
		if (textLabel == null)
			return;
		textLabel.UpdateNGUIText();
		UILabel.Overflow overflow = textLabel.overflowMethod;
		int lineLimit = textLabel.LineLimit(overflow != UILabel.Overflow.ResizeFreely && overflow != UILabel.Overflow.ResizeHeight);

		List<string> lines = new List<string>();
		for (int i = mParagraphs.Count - 1; i >= 0 && lines.Count < lineLimit; --i)
		{
			string[] wrapped = NGUIText.WrapText(mParagraphs[i], int.MaxValue).Split('\n');
			for (int j = wrapped.Length - 1; j >= 0 && lines.Count < lineLimit; --j)
				lines.Insert(0, wrapped[j]);
		}
		textLabel.text = string.Join("\n", lines);
	}
}
