using UnityEngine;
using JsonFx.Json;

public class WebProtocol_LoadStoryModeExp : WebProtocol
{
	public WebProtocol_LoadStoryModeExp() : base() {}
}
