/*
 * Posts submitted input text to a UITextList after stripping symbols, then clears the field.
 */
using UnityEngine;

[RequireComponent(typeof(UICustomInput))]
public class UICustomChatInput : MonoBehaviour
{
	public UITextList textList;

	UICustomInput mInput;

	void Start ()
	{
		mInput = GetComponent<UICustomInput>();
		mInput.label.maxLineCount = 1;
	}

	public void OnSubmit ()
	{
		if (textList != null)
		{
			string text = NGUIText.StripSymbols(mInput.CommitValue);

			// Blank text is dropped, and the input keeps its value.
			if (!string.IsNullOrEmpty(text))
			{
				textList.Add(text);
				mInput.CommitValue = string.Empty;
			}
		}
	}
}
