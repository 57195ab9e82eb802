// Replacement for NGUI: UIInput, a text field: its value, shown on its label (or its default text while empty and not selected);
// its submit runs its onSubmit delegates.
using System.Collections.Generic;
using UnityEngine;

public class UIInput : MonoBehaviour
{
	// The input that has the keyboard.
	static UIInput selection;

	public UILabel label;
	// The most characters the value keeps; 0: no limit.
	public int characterLimit = 0;
	public List<EventDelegate> onSubmit = new List<EventDelegate>();

	string mValue = "";
	string mDefaultText;
	bool mInit = false;

	void Awake()
	{
		Init();
	}

	// The label's text as first found is the text shown while the field is empty.
	void Init()
	{
		if (mInit)
			return;
		mInit = true;
		if (label == null)
			label = GetComponentInChildren<UILabel>();
		if (mDefaultText == null)
			mDefaultText = label != null ? label.text : "";
	}

	public string value
	{
		get { return mValue; }
		set
		{
			Init();
			if (value == null)
				value = "";
			if (characterLimit > 0 && value.Length > characterLimit)
				value = value.Substring(0, characterLimit);
			mValue = value;
			UpdateLabel();
		}
	}

	public string defaultText
	{
		get
		{
			Init();
			return mDefaultText;
		}
		set
		{
			Init();
			mDefaultText = value;
			UpdateLabel();
		}
	}

	public bool isSelected
	{
		get { return selection == this; }
		set
		{
			Init();
			if (value)
				selection = this;
			else if (selection == this)
				selection = null;
			UpdateLabel();
		}
	}

	// The value handed in (the return key, the keyboard's Done).
	public void Submit()
	{
		EventDelegate.Execute(onSubmit);
	}

	void UpdateLabel()
	{
		if (label != null)
			label.text = (string.IsNullOrEmpty(mValue) && !isSelected) ? mDefaultText : mValue;
	}
}
