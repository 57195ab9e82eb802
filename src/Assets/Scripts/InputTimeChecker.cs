/*
 * Quits the app after 30 minutes without a key press when the "AutoAppExit" preference is 1. Start
 * deactivates the object and calls UpdateCheckInputTime, which reactivates it and starts the
 * CheckInputTime coroutine. Key presses and resuming from pause reset lastDateTime.
 */
using UnityEngine;
using System.Collections;

public class InputTimeChecker : Singleton<InputTimeChecker> {
	
	const int nLimitMin = 30;
	protected override void Awake()
	{
		if (Singleton<InputTimeChecker>.s_Instance == null)
		{
			Singleton<InputTimeChecker>.s_Instance = this.gameObject.GetComponent<InputTimeChecker>();
			DontDestroyOnLoad(this.gameObject);
		}				
		else if (Singleton<InputTimeChecker>.s_Instance != this)
			Destroy(this);
	}
	
	public static new void ForceDelete()
	{
		if( Singleton<InputTimeChecker>.s_Instance != null )
			DestroyImmediate(Singleton<InputTimeChecker>.s_Instance.gameObject);
		
		Singleton<InputTimeChecker>.s_Instance = null;			
	}
	
	public void Dummy()
	{		
    }
	
	
	System.DateTime lastDateTime;
	
	void Start () {
		// Deactivating first lets UpdateCheckInputTime treat the checker as not running.
		this.gameObject.SetActive(false);
		UpdateCheckInputTime();
	}
	
	public void UpdateCheckInputTime() {
		int AutoAppExit = PlayerPrefs.GetInt("AutoAppExit");
		if( AutoAppExit == 1) {
			// activeSelf marks whether the coroutine is running, so repeated calls never start a
			// second one.
			if(this.gameObject.activeSelf == false) {
				this.gameObject.SetActive(true);
				// The idle period counts from the moment checking is enabled.
				lastDateTime = System.DateTime.Now;
				StartCoroutine("CheckInputTime");
			}
		} else {
			if(this.gameObject.activeSelf == true) {
				StopCoroutine("CheckInputTime");
				this.gameObject.SetActive(false);
			}
		}
	}
	
	public void DisableCheckInputTime() {
		if(this.gameObject.activeSelf == true) {
			StopCoroutine("CheckInputTime");
			this.gameObject.SetActive(false);
		}
	}
	
	void LateUpdate() {
		if(Input.anyKeyDown == true) {
			lastDateTime = System.DateTime.Now;
		}
	}
	
	void OnApplicationPause(bool pause) {
		if(pause == false) {
			lastDateTime = System.DateTime.Now;
		}
	}
	
	IEnumerator CheckInputTime() {
		System.TimeSpan TimeStamp = new System.TimeSpan(0);
		while(true) {
			TimeStamp = System.DateTime.Now - lastDateTime;
			// This compares the minutes component: 30 minutes idle gives Minutes 30, so the loop
			// ends and the app quits.
			if(TimeStamp.Minutes >= nLimitMin) {
				break;
			}
			// Because it checks once a minute, the quit can come up to a minute after the limit.
			yield return new WaitForSeconds(60.0f);
		}
		Application.Quit();
	}

}
