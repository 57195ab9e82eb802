using UnityEngine;

/// <summary>
/// 회전 트윈 (서버 응답을 기다리는 동안 도는 표시 등): from 에서 to 까지 (오일러 각) 돌린다.
/// </summary>
public class UITweenRotation : UITweener
{
	public Vector3 from = Vector3.zero;
	public Vector3 to = new Vector3(0f, 0f, -360f);

	protected override void OnUpdate(float factor, bool isFinished)
	{
		transform.localRotation = Quaternion.Euler(Vector3.Lerp(from, to, factor));
	}
}
