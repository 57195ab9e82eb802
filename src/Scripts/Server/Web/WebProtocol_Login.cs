/*
 * Adds nothing to WebProtocol except a parameterless constructor calling the base.
 */
using UnityEngine;

public class WebProtocol_Login : WebProtocol
{
	public WebProtocol_Login() : base() {}
}
