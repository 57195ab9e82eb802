using UnityEngine;

/// <summary>
/// 불멸 영웅 모델에 붙어 있는 연출. ResouceManager.Create3DModel 이 모델을 만들 때 주인 유닛을 알려준다.
/// (연출은 그리지 않는다: 주인만 들고 있다)
/// </summary>
public class ImmotalEffect : MonoBehaviour
{
    public Unit Owner = null;

    public void Init(Unit ut)
    {
        Owner = ut;
    }
}
