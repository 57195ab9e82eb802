using UnityEngine;
using System.Collections;

// 한 장의 텍스처에 Columns x Rows 로 그려진 프레임을 FramesPerSecond 로 차례로 보여준다 (타워 디펜스의 다이아몬드 등).
// 켜져 있는 동안 코루틴으로 돌며, StopAllCoroutines 로 멈춘다.
public class AnimateTiledTexture : MonoBehaviour
{
	public int Columns = 1;
	public int Rows = 1;
	public float FramesPerSecond = 10.0f;

	Material Mtrl;
	int Frame;

	void OnEnable()
	{
		Renderer r = GetComponent<Renderer>();
		if (r == null || r.material == null)
			return;

		Mtrl = r.material;
		Mtrl.mainTextureScale = new Vector2(1.0f / Mathf.Max(1, Columns), 1.0f / Mathf.Max(1, Rows));
		StartCoroutine(UpdateTiling());
	}

	IEnumerator UpdateTiling()
	{
		int count = Mathf.Max(1, Columns) * Mathf.Max(1, Rows);
		while (true)
		{
			int column = Frame % Mathf.Max(1, Columns);
			int row = Frame / Mathf.Max(1, Columns);

			// 텍스처 좌표는 아래에서 위로: 첫 줄이 맨 위.
			Mtrl.mainTextureOffset = new Vector2(column * Mtrl.mainTextureScale.x, 1.0f - (row + 1) * Mtrl.mainTextureScale.y);

			Frame = (Frame + 1) % count;
			yield return new WaitForSeconds(1.0f / Mathf.Max(0.01f, FramesPerSecond));
		}
	}
}
