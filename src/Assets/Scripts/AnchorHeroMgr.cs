/*
 * On Awake, parents this object under the scene's UICamera at unit scale and points its UIAnchor
 * at that camera. It also makes the Panel_BG/Button_Confirm button send its message to
 * MainLobbyController.
 */
using UnityEngine;

public class AnchorHeroMgr : MonoBehaviour {

	// Use this for initialization
	void Awake ()
	{
		GameObject obj = GameObject.Find("UICamera");
		this.gameObject.transform.parent = obj.transform;
		this.gameObject.transform.localScale=Vector3.one;
		UIAnchor anchor = this.gameObject.GetComponent<UIAnchor>();
		anchor.uiCamera = obj.GetComponent<Camera>();
		
		UIButtonMessage ConfirmMessage = this.gameObject.transform.FindChild("Panel_BG/Button_Confirm").gameObject.GetComponent<UIButtonMessage>();
		ConfirmMessage.target = GameObject.Find("MainLobbyController");
	}
	
	void Start ()
	{
	
	}
	
	// Update is called once per frame
	void Update ()
	{
	
	}
}
