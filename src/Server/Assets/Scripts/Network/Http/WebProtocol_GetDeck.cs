/*
 * Protocol subclass with only an empty constructor, so all of its behavior comes from WebProtocol.
 */
using UnityEngine;

using SimpleJSON;

public class WebProtocol_GetDeck : WebProtocol
{	
	public WebProtocol_GetDeck()			{	;	}
}
