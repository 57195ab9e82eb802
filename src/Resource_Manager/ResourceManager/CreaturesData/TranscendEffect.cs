using UnityEngine;

// 2차 초월 영웅 모델의 초월 무늬 (초월 쉐이더의 _DecalTex) 를 흐르게 한다.
// ResouceManager.Set2ndTranscendShader 가 쉐이더와 무늬 텍스처를 입힌 모델에 붙인다. 유닛이 죽으면 멈춘다.
public class TranscendEffect : MonoBehaviour
{
    public Vector2 ScrollSpeed = new Vector2(0.0f, 0.25f);

    Unit Owner;
    Renderer[] Renderers;
    Vector2 Offset;

    public void Init(Unit ut)
    {
        Owner = ut;
        Renderers = GetComponentsInChildren<Renderer>(true);
    }

    void Update()
    {
        if (Renderers == null || (Owner != null && Owner.bIsDied))
            return;

        Offset += ScrollSpeed * Time.deltaTime;
        Offset.x -= Mathf.Floor(Offset.x);
        Offset.y -= Mathf.Floor(Offset.y);

        for (int i = 0; i < Renderers.Length; i++)
        {
            Material m = Renderers[i].material;
            if (m != null && m.shader != null && m.shader.name == ResouceManager.TranscendShaderPath)
                m.SetTextureOffset(ResouceManager.TranscendTexturePropertyName, Offset);
        }
    }
}
