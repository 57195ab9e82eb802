/*
 * Declares a request type that adds nothing to the WebProtocol base behavior.
 */
using UnityEngine;
using SimpleJSON;

public class WebProtocol_NoticeGetInfo : WebProtocol
{
}
