using UnityEngine;
using SimpleJSON;

/// <summary>
/// 광물채굴 초기화
/// </summary>
public class WebProtocol_AntiqueBuyInit : WebProtocol {
	/// <summary>
	/// 생성자
	/// </summary>
	public WebProtocol_AntiqueBuyInit() {
	}
}
