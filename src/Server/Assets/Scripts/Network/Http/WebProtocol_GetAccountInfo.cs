/*
 * Protocol subclass with only an empty constructor, so all of its behavior comes from WebProtocol.
 */
using UnityEngine;

using SimpleJSON;

public class WebProtocol_GetAccountInfo : WebProtocol
{
	public WebProtocol_GetAccountInfo()		{	;	}
}
