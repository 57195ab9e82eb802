// Replacement for NGUI: UIButtonMessage, which sends its function name to its target (or its own object) when clicked, pressed or released.
using UnityEngine;

public class UIButtonMessage : MonoBehaviour
{
	public enum Trigger
	{
		OnClick,
		OnPress,
		OnRelease,
	}

	public GameObject target;
	public string functionName;
	public Trigger trigger = Trigger.OnClick;

	void OnClick()
	{
		if (enabled && trigger == Trigger.OnClick)
			Send();
	}

	void OnPress(bool isPressed)
	{
		if (enabled && ((isPressed && trigger == Trigger.OnPress) || (!isPressed && trigger == Trigger.OnRelease)))
			Send();
	}

	// The message goes with this object as its argument; a button that is disabled (or all buttons,
	// UIButton.DisableAll) lets no click through.
	void Send()
	{
		if (string.IsNullOrEmpty(functionName) || UIButton.DisableAll)
			return;
		UIButton button = NGUITools.GetExisting<UIButton>(gameObject);
		if (button != null && !button.isEnabled)
			return;
		GameObject receiver = target != null ? target : gameObject;
		receiver.SendMessage(functionName, gameObject, SendMessageOptions.DontRequireReceiver);
	}
}
