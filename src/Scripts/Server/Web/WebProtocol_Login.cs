using UnityEngine;
using JsonFx.Json;

public class WebProtocol_Login : WebProtocol
{
	public WebProtocol_Login() : base() {}
}
