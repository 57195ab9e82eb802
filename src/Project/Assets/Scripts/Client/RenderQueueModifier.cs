/*
 * Keeps the materials of this object's child renderers one render-queue step in front of or behind
 * a target widget's draw call. The queue is recomputed every frame, but the materials are only
 * rewritten when the value changes.
 */
using UnityEngine;

public class RenderQueueModifier : MonoBehaviour
{
    public enum RenderType
    {
        FRONT = 0,
        BACK
    }

    bool bInit = false;

    public UIWidget	m_target;
    private Renderer[] _renderers;
    int				_lastQueue;
    public RenderType m_type = RenderType.FRONT;

    void OnEnable()
    {
        if(!bInit)
        {
            // Renderers are cached only on the first enable, so children added later are not
            // picked up.
            _renderers 	= GetComponentsInChildren<Renderer>();

            bInit = true;
        }
    }

    void Update()
    {
        if(!bInit)
            return;

        if(m_target == null)
            return;

        if(m_target.drawCall == null)
            return;

        int CurrQueue = m_target.drawCall.renderQueue;
        // Example: a draw call queue of 3000 gives 3001 for FRONT and 2999 for BACK.
        CurrQueue += m_type == RenderType.FRONT ? 1 : -1;

        // 바꼇을때만 갱신합니다.
        if (_lastQueue != CurrQueue)
        {
            _lastQueue = CurrQueue;

            foreach (Renderer r in _renderers)
            {
                // 해당 오브젝트 다음 PLAN이 나와야 깔끔하게 출력됩니다.
                r.material.renderQueue = _lastQueue;
            }
        }
    }
}
