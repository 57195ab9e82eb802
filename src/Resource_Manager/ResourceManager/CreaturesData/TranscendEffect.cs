using UnityEngine;

/// <summary>
/// 2차 초월 영웅 모델의 연출. ResouceManager.Set2ndTranscendShader 가 모델에 붙이고 주인 유닛을 알려준다.
/// (연출은 그리지 않는다: 주인만 들고 있다)
/// </summary>
public class TranscendEffect : MonoBehaviour
{
    public Unit Owner = null;

    public void Init(Unit ut)
    {
        Owner = ut;
    }
}
