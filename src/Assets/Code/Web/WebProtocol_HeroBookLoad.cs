/*
 * Declares a protocol with no request fields, overrides or reply handling.
 */
using UnityEngine;

[PosLogProtocol]
public class WebProtocol_HeroBookLoad : WebProtocol
{
	public WebProtocol_HeroBookLoad()
	{
	}
}
