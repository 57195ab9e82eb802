using UnityEngine;
using System.Collections;

// 메쉬를 프레임마다 바꿔 보여주는 이펙트 (뿌리 공격의 뿌리 등).
// 켜지면 Meshes 를 처음부터 FramePerSecond 로 보여주며 자라나 마지막 프레임에서 멈추고,
// EndAnim 이 불리면 그 시간 동안 거꾸로 돌아간 뒤 이펙트를 끈다. SetForTime 은 그 시간이 지나면 스스로 끝나게 한다.
public class FX_AnimateMesh : MonoBehaviour
{
	public Mesh[] Meshes;
	public float FramePerSecond = 30.0f;
	// SetForTime 의 시간이 다 되어 스스로 끝날 때 걸리는 시간.
	public float EndDuration = 1.0f;

	MeshFilter Filter;
	float StartTime;
	float ForTimeEnd;		// SetForTime 으로 정한 끝 시간 (없으면 음수)
	float EndStartTime;		// EndAnim 이 시작한 시간 (없으면 음수)
	float EndLength;
	int EndFromFrame;

	void OnEnable()
	{
		Filter = GetComponent<MeshFilter>();
		StartTime = Time.time;
		ForTimeEnd = -1.0f;
		EndStartTime = -1.0f;
		ShowFrame(0);
	}

	// 이펙트가 남아 있을 시간 (스킬의 지속 시간).
	public void SetForTime(float fTime)
	{
		ForTimeEnd = Time.time + fTime;
	}

	// fTime 동안 거꾸로 돌아가며 끝난다.
	public void EndAnim(float fTime)
	{
		if (EndStartTime >= 0.0f)
			return;

		EndFromFrame = GrowFrame();
		EndStartTime = Time.time;
		EndLength = Mathf.Max(0.0f, fTime);
	}

	void Update()
	{
		if (EndStartTime < 0.0f)
		{
			ShowFrame(GrowFrame());
			if (ForTimeEnd >= 0.0f && Time.time >= ForTimeEnd)
				EndAnim(EndDuration);
			return;
		}

		float t = (EndLength > 0.0f) ? (Time.time - EndStartTime) / EndLength : 1.0f;
		if (t >= 1.0f)
		{
			TurnOff();
			return;
		}

		ShowFrame(Mathf.RoundToInt(EndFromFrame * (1.0f - t)));
	}

	int GrowFrame()
	{
		int last = (Meshes == null || Meshes.Length == 0) ? 0 : Meshes.Length - 1;
		return Mathf.Min(last, (int)((Time.time - StartTime) * FramePerSecond));
	}

	void ShowFrame(int frame)
	{
		if (Filter == null || Meshes == null || Meshes.Length == 0)
			return;

		Filter.mesh = Meshes[Mathf.Clamp(frame, 0, Meshes.Length - 1)];
	}

	// 이 메쉬를 가진 이펙트를 끈다 (풀로 돌아간다).
	void TurnOff()
	{
		EndStartTime = -1.0f;
		ForTimeEnd = -1.0f;

		for (Transform t = transform; t != null; t = t.parent)
		{
			Effect eff = t.GetComponent<Effect>();
			if (eff != null)
			{
				eff.TurnOffEffect();
				return;
			}
		}

		gameObject.SetActive(false);
	}
}
