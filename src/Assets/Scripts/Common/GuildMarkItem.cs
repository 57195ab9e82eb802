/*
 * Shows one selectable guild-mark sprite. A click sends OnSelectGuildMark, with this object as the
 * argument, upward from the parent given in SetData.
 */
using UnityEngine;

public class GuildMarkItem : MonoBehaviour
{
	GameObject ParentUI;

	public void SetData(GameObject InParenUI, string InSpriteName)
	{
		ParentUI = InParenUI;
		gameObject.GetComponent<UISprite>().spriteName = InSpriteName;
	}

	void OnClick()
	{		
		// No message is sent while UIButton.DisableAll is set.
		if( UIButton.DisableAll == true )
		{
			return;
		}
		
		ParentUI.SendMessageUpwards("OnSelectGuildMark", gameObject);
	}
}
