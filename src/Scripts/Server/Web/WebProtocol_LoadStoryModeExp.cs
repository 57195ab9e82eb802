/*
 * Adds nothing to WebProtocol except a parameterless constructor calling the base.
 */
using UnityEngine;

public class WebProtocol_LoadStoryModeExp : WebProtocol
{
	public WebProtocol_LoadStoryModeExp() : base() {}
}
