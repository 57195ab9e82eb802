using UnityEngine;
using System;

/// <summary>
/// 웹 프로토콜들을 한 게임오브젝트에 모아 둔다. 프로토콜 타입마다 컴포넌트 하나.
/// </summary>
public class WebClientController : Singleton<WebClientController>
{
	// 서버 주소가 정해져 있어야 웹 서버를 쓸 수 있다.
	public bool IsUsable
	{
		get { return !string.IsNullOrEmpty(WebProtocol.url2); }
	}

	// 프로토콜과 그 응답은 씬을 넘어 쓰인다 (로비에서 보낸 스토리 시작의 응답을 전투가 읽는다).
	protected override void Awake()
	{
		base.Awake();
		if (s_Instance == this)
			DontDestroyOnLoad(gameObject);
	}

	public WebProtocol GetProtocol(Type InType)
	{
		if (InType == null || !typeof(WebProtocol).IsAssignableFrom(InType))
			return null;

		WebProtocol protocol = gameObject.GetComponent(InType) as WebProtocol;
		if (protocol == null)
			protocol = gameObject.AddComponent(InType) as WebProtocol;

		return protocol;
	}

	public WebProtocol RequestProtocol(Type InType, OnAckDelegate InOnSucceed, OnAckDelegate InOnFailed)
	{
		WebProtocol protocol = GetProtocol(InType);
		if (protocol == null)
			return null;

		if (protocol.Request(InOnSucceed, InOnFailed) == false)
			return null;

		return protocol;
	}
}
