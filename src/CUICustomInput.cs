/*
 * Shows text typed on CustomKeyboard in a label after the widget is clicked, refreshing every
 * frame. The label shows the committed text followed by any text still being composed. Finishing
 * runs the onSubmit delegates, and finishing or cancelling puts the label's original text back.
 */
using UnityEngine;
using System.Collections.Generic;

public class UICustomInput : MonoBehaviour
{
	/// <summary>
	/// Label text captured in Awake and restored after submit or cancel.
	/// </summary>
	string DefualtText;
	bool bSelected = false;
	
	public int characterLimit = 0;
	
	/// <summary>
	/// Committed text only, without composing text; Submit does not clear it, so onSubmit handlers
	/// can read the final value.
	/// </summary>
	public string CommitValue;
	
	string VisibleValue;
	public string visibleValue
	{
		get
		{
			return VisibleValue;
		}
		set
		{
			// Only a changed value reaches the label, so frames with the same text don't reassign
			// it.
			if (VisibleValue != value)
			{
				VisibleValue = value;
				UpdateLabel();
			}
		}
	}
	
	System.Text.StringBuilder sb = new System.Text.StringBuilder();

	public List<EventDelegate> onSubmit = new List<EventDelegate>();
	
	public UILabel label;
	
	public void Awake()
	{
		// label must be assigned before Awake, since its text is read here.
		DefualtText = label.text;
		
		CustomKeyboard.Init();
	}
	
	public void UpdateLabel()
	{
	    if (label != null) label.text = VisibleValue;
	}
	
    void OnClick()
	{
		// A click while the keyboard is visible is ignored, so the widget is not selected again.
		if (CustomKeyboard.IsVisible)
		{
			return;
		}
		
		CustomKeyboard.Open();
		bSelected = true;
	}

    void Update()
    {
		if (bSelected)
		{
			// One builder is reused each frame: Text alone gives the committed value, Text plus
			// ComposingText gives the visible one, and Length = 0 empties it for the next frame.
			sb.Append(CustomKeyboard.Text);
			CommitValue = sb.ToString();
			
			sb.Append(CustomKeyboard.ComposingText);
			visibleValue = sb.ToString();
			
			sb.Length = 0;
			
			if (CustomKeyboard.IsDone)
			{
				Submit();
			}
			else if (CustomKeyboard.IsCanceled)
			{
				visibleValue = DefualtText;
				bSelected = false;
			}
		}
	}
	
	public void Submit()
	{
		visibleValue = DefualtText;
		bSelected = false;
		EventDelegate.Execute(onSubmit);
	}
}
