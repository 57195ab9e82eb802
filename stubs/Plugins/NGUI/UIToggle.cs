// Replacement for NGUI: UIToggle, a check box whose value a click turns over.
using UnityEngine;

public class UIToggle : MonoBehaviour
{
	public bool value = false;

	void OnClick()
	{
		if (enabled)
			value = !value;
	}
}
