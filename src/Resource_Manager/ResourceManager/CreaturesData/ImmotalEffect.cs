using UnityEngine;

// 모델에 붙어 있는 무적 이펙트: 모델의 자식 이펙트 (Effects) 를 유닛이 무적인 동안만 보여준다.
// ResouceManager.Create3DModel 이 이 컴포넌트를 가진 모델을 만들 때 유닛을 알려준다 (Init). 유닛이 없으면 (로비) 그대로 둔다.
public class ImmotalEffect : MonoBehaviour
{
    public GameObject[] Effects;

    Unit Owner;

    public void Init(Unit ut)
    {
        Owner = ut;
        if (Owner != null)
            Show(Owner.bIsInvincible);
    }

    void Update()
    {
        if (Owner == null)
            return;

        Show(Owner.bIsInvincible && Owner.bIsDied == false);
    }

    void Show(bool b)
    {
        if (Effects == null)
            return;

        for (int i = 0; i < Effects.Length; i++)
        {
            if (Effects[i] != null && Effects[i].activeSelf != b)
                Effects[i].SetActive(b);
        }
    }
}
