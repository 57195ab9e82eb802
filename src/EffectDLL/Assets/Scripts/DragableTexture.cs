using UnityEngine;

/// <summary>
/// 드래그할 때 두 점을 잇는 사슬 면 (Plane_z). Dist 만큼 z 로 늘려 두 점 사이를 채운다.
/// MinDist 보다 짧으면 Effect_Dragable 이 사슬을 감춘다.
/// </summary>
public class DragableTexture : MonoBehaviour
{
	// 면 한 장의 z 길이 (배율 1일 때).
	public float PlaneLength = 10f;
	public float MinDist = 1f;
	public float Dist = 0f;

	Vector3 OriginalScale;

	void Awake()
	{
		OriginalScale = transform.localScale;
	}

	void LateUpdate()
	{
		Vector3 scale = OriginalScale;
		scale.z = Mathf.Max(0f, Dist) / PlaneLength;
		transform.localScale = scale;
	}
}
