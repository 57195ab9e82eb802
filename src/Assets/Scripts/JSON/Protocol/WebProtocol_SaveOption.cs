/*
 * Web protocol subclass that adds nothing beyond an empty constructor.
 */
using UnityEngine;
using SimpleJSON;

public class WebProtocol_SaveOption : WebProtocol
{
	public WebProtocol_SaveOption()
	{
		
	}
}
