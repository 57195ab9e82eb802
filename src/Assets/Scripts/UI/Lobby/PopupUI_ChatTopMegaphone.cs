/*
 * Shows a chat megaphone message in a top-right panel for a fixed time and then fades it out.
 * InMessage opens the window, sets the label and restarts the timer. A single polling coroutine,
 * guarded by bDisplay, watches that timer and closes the window once the fade ends.
 */
using System.Collections;
using UnityEngine;

public class PopupUI_ChatTopMegaphone : Singleton_PrefabUI<PopupUI_ChatTopMegaphone>
{
	private UIPanel panel;
	private UILabel lb;

    private float DisplayStartTime;
    /// <summary>
    /// True while DisplayTime is running, so a second message does not start another coroutine.
    /// </summary>
    private bool bDisplay;
    private float MaxDisplayTime = 5.0f;

	public override void Init()
	{     
		panel = this.transform.FindChild( "AnchorTopRight/PN_ChatTopMegaphone" ).GetComponent<UIPanel>();       
        panel.alpha = 0.0f;

        lb = panel.transform.FindChild( "LB_ChatTop" ).GetComponent<UILabel>();      
	}

    public override void PressBackKey()
    {
    }

    private IEnumerator DisplayTime()
    {
        float FadeMaxTime = 0.3f;
        bDisplay = true;
        while ( true )
        {
            float time = Time.time - DisplayStartTime;
            if( time > MaxDisplayTime )
            {
                float subTime = time - MaxDisplayTime;
                // Example: 5.15 seconds after the last message, subTime is 0.15 and alpha is 1 -
                // 0.15 / 0.3 = 0.5.
                panel.alpha = 1.0f - Mathf.Clamp( subTime / FadeMaxTime, 0.0f, 1.0f );
                if ( subTime > FadeMaxTime )
                {
                    CloseWindow(true);
                    panel.alpha = 0.0f;
                    bDisplay = false;
                    yield break;
                }
            }
            yield return new WaitForSeconds( 0.1f );
        }        
    }

    public void InMessage( string msg )
    {
        OpenWindow(null);
        if (lb == null)
            return;

        lb.text = msg;
        // If the coroutine is already running, resetting the start time gives the new message a
        // full five seconds before the fade.
        DisplayStartTime = Time.time;
        panel.alpha = 1.0f;

        if( !bDisplay )
            StartCoroutine( DisplayTime() );
    }

    public override void OnEnable()
	{
	}
	public override void OnDisable()
	{	
	}
}
