/*
 * Manages the selection, touch and drag effects on one object, held in arrays indexed by EType.
 * init takes one pooled effect per kind and records its "Plane_z" child and that child's starting
 * scale; init must run first, because every other method reads those arrays. The public methods
 * then turn effects off, tint, scale, move or restart them in answer to input: selecting units,
 * touching the ground and dragging a line from a unit to a target. Enemy and ally selection are
 * kept exclusive, since each turns the other off.
 */
using UnityEngine;

public class Effect_Dragable : MonoBehaviour
{
    Effect[] effs;
    /// <summary>
    /// Child planes whose scale and tint are changed; TouchNormal and CantMove have none, and
    /// SetScale and ChangeEffColor are only called with indices that have one.
    /// </summary>
    Transform[] Planes;
    /// <summary>
    /// Scale of each plane at init, so SetScale always multiplies from the start value and never
    /// compounds.
    /// </summary>
    Vector3[] OriginalScale;

    Color EnemyColor;
    Color AllyColor;

    DragableTexture DT;

    enum EType
    {
        UnitSelect = 0,
        EnemySelect,
        AllySelect,
        TouchNormal,
        DragSelect,
        Chain,
        DragTarget,
        CantMove,
        Max
    };

    // Init
    public void init()
    {
        effs = new Effect[(int)EType.Max];
        Planes = new Transform[(int)EType.Max];
        OriginalScale = new Vector3[(int)EType.Max];

        //// UnitNormalSelect
        effs[(int)EType.UnitSelect] = Singleton<EffectPool>.instance.GetEffect(7003, this.gameObject, true, 0.0f, false, true);
        Planes[(int)EType.UnitSelect] = effs[(int)EType.UnitSelect].transform.FindChild("Plane_z");
        OriginalScale[(int)EType.UnitSelect] = Planes[(int)EType.UnitSelect].localScale;

        //// Chain
        effs[(int)EType.Chain] = Singleton<EffectPool>.instance.GetEffect(7004, this.gameObject, false, 0.0f, false, true);
        effs[(int)EType.Chain].transform.parent = this.transform;
        Planes[(int)EType.Chain] = effs[(int)EType.Chain].transform.FindChild("Plane_z");
        OriginalScale[(int)EType.Chain] = Planes[(int)EType.Chain].localScale;
        DT = Planes[(int)EType.Chain].GetComponent<DragableTexture>();

        //// Drag Target
        effs[(int)EType.DragTarget] = Singleton<EffectPool>.instance.GetEffect(7007, this.gameObject, false, 0.0f, false, true);
        effs[(int)EType.DragTarget].transform.parent = this.transform;
        Planes[(int)EType.DragTarget] = effs[(int)EType.DragTarget].transform.FindChild("Plane_z");
        OriginalScale[(int)EType.DragTarget] = Planes[(int)EType.DragTarget].localScale;

        //// EnemySelect
        effs[(int)EType.EnemySelect] = Singleton<EffectPool>.instance.GetEffect(7002, this.gameObject, true, 0.0f, false, true);
        effs[(int)EType.EnemySelect].transform.parent = this.transform;
        Planes[(int)EType.EnemySelect] = effs[(int)EType.EnemySelect].transform.FindChild("Plane_z");
        OriginalScale[(int)EType.EnemySelect] = Planes[(int)EType.EnemySelect].localScale;

        //// Touch
        effs[(int)EType.TouchNormal] = Singleton<EffectPool>.instance.GetEffect(7006, this.gameObject, false, 0.0f, false, true);
        effs[(int)EType.TouchNormal].transform.parent = this.transform;
        Planes[(int)EType.TouchNormal] = null;
        OriginalScale[(int)EType.TouchNormal] = Vector3.one;

        //// DragSelect
        effs[(int)EType.DragSelect] = Singleton<EffectPool>.instance.GetEffect(7005, this.gameObject, false, 0.0f, false, true);
        effs[(int)EType.DragSelect].transform.parent = this.transform;
        Planes[(int)EType.DragSelect] = effs[(int)EType.DragSelect].transform.FindChild("Plane_z");
        OriginalScale[(int)EType.DragSelect] = Planes[(int)EType.DragSelect].localScale;

        //// AllySelect
        effs[(int)EType.AllySelect] = Singleton<EffectPool>.instance.GetEffect(7008, this.gameObject, true, 0.0f, false, true);
        effs[(int)EType.AllySelect].transform.parent = this.transform;
        Planes[(int)EType.AllySelect] = effs[(int)EType.AllySelect].transform.FindChild("Plane_z");
        OriginalScale[(int)EType.AllySelect] = Planes[(int)EType.AllySelect].localScale;

        //// CantMove
        effs[(int)EType.CantMove] = Singleton<EffectPool>.instance.GetEffect(7028, this.gameObject, false, 0.0f, false, true);
        effs[(int)EType.CantMove].transform.parent = this.transform;
        Planes[(int)EType.CantMove] = null;
        OriginalScale[(int)EType.CantMove] = Vector3.one;

        EnemyColor = new Color(1, 0.015f, 0.015f, 1);
        AllyColor = new Color(0.098f, 1, 0.098f, 1);
    }
    // Stop Drag
    public void StopDrag()
    {
        // The drag visuals work as a set; if any of the three is missing, nothing is turned off.
        if (effs[(int)EType.Chain] == null || effs[(int)EType.DragTarget] == null || effs[(int)EType.DragSelect] == null)
            return;

        effs[(int)EType.Chain].TurnOffEffect();
        effs[(int)EType.DragTarget].TurnOffEffect();
        effs[(int)EType.DragSelect].TurnOffEffect();
    }

    public void StopAllEffect()
    {
        for (int Index = 0; Index < (int)EType.Max; ++Index)
        {
            if(effs[Index] != null)
                effs[Index].TurnOffEffect();
        }
    }

    public void StopEnemySelect()
    {
        if (effs[(int)EType.EnemySelect] != null)
            effs[(int)EType.EnemySelect].TurnOffEffect();
    }

    //// Change DragEffect Color
    void ChangeEffColor(bool bSelectEnemy)
    {
        // Tints all three drag planes alike through the shader's "_TintColor" property, so the
        // drag select, the target and the chain always share one color.
        if (bSelectEnemy == true)
        {
            Planes[(int)EType.DragSelect].renderer.material.SetColor("_TintColor", EnemyColor);
            Planes[(int)EType.DragTarget].renderer.material.SetColor("_TintColor", EnemyColor);
            Planes[(int)EType.Chain].renderer.material.SetColor("_TintColor", EnemyColor);
        }
        else
        {
            Planes[(int)EType.DragSelect].renderer.material.SetColor("_TintColor", AllyColor);
            Planes[(int)EType.DragTarget].renderer.material.SetColor("_TintColor", AllyColor);
            Planes[(int)EType.Chain].renderer.material.SetColor("_TintColor", AllyColor);
        }
    }

    // Set Effect Scale
    void SetScale(int EnumIndex, float InScale)
    {
        // x and y scale with the creature while z is fixed at 1; e.g. an original of (2, 2, 1) at
        // scale 1.5 gives (3, 3, 1).
        Planes[EnumIndex].localScale = new Vector3(OriginalScale[EnumIndex].x * InScale,
            OriginalScale[EnumIndex].y * InScale, 1.0f);
    }

    // Drag Start
    public void DragingTarget(Vector3 mTouchPos, Unit mOwner, Unit DragTarget)
    {
        if (effs[(int)EType.Chain] == null || effs[(int)EType.DragTarget] == null || effs[(int)EType.DragSelect] == null)
            return;

        // The circle under the dragging unit is sized to its creature scale and placed at its
        // local position, then the chain is stretched from the touch point to the unit.
        SetScale((int)EType.DragSelect, mOwner.Res_Creature.Scale);
        effs[(int)EType.DragSelect].PlayEffect(mOwner.transform.localPosition);
        PlayLineEffect(mTouchPos, mOwner.transform.position);

        float TargetScale = 1.0f;

        // A target with team index above 0 gets the enemy tint and the target circle takes its
        // creature scale; otherwise the ally tint and scale 1 are used.
        if (DragTarget != null && DragTarget.GetTeamIndex() > 0)
        {
            // Change Effect
            ChangeEffColor(true);
            TargetScale = DragTarget.Res_Creature.Scale;
        }
        else
        {
            ChangeEffColor(false);
        }
        
        SetScale((int)EType.DragTarget, TargetScale);
        effs[(int)EType.DragTarget].PlayEffect(mTouchPos);
    }

    public void PlayLineEffect(Vector3 mLocA, Vector3 mLocB)
    {
        if (DT == null)
            return;

        // Update Rotation
        effs[(int)EType.Chain].transform.rotation = Quaternion.FromToRotation(Vector3.forward,  mLocA - mLocB);
        effs[(int)EType.Chain].transform.localPosition = (mLocA + mLocB) / 2.0f;

        // Distance less 8 units; e.g. points 20 apart give 12.
        DT.Dist = Vector3.Distance(mLocA, mLocB) - 8.0f;
        // Both tests check the current state, so the chain is only toggled on a change and is left
        // as is when Dist equals MinDist.
        if (effs[(int)EType.Chain].isActive == false && DT.Dist > DT.MinDist)
        {
            effs[(int)EType.Chain].gameObject.SetActive(true);
            effs[(int)EType.Chain].isActive = true;
        }
        else if (effs[(int)EType.Chain].isActive == true && DT.Dist < DT.MinDist)
        {
            effs[(int)EType.Chain].gameObject.SetActive(false);
            effs[(int)EType.Chain].isActive = false;
        }
    }

    public void ChangeUnitNormalSelect(Unit PrevOwner, Unit mOwner)
    {
        if (mOwner == null)
            return;

        // The previous unit's ally circle is shown again and the new unit's is hidden, since the
        // select effect replaces it.
        if(PrevOwner != null)
            PrevOwner.AllyCircleEffect.SetActive(true);
        mOwner.AllyCircleEffect.SetActive(false);

        // The circles are swapped even when the select effect is missing.
        if (effs[(int)EType.UnitSelect] == null)
            return;

        effs[(int)EType.UnitSelect].ChangeOwner(mOwner.gameObject);
        SetScale((int)EType.UnitSelect, mOwner.Res_Creature.Scale);
        effs[(int)EType.UnitSelect].PlayEffect(mOwner.transform.localPosition);
    }

    public void UpdateNormalSelect(Unit mOwner)
    {
        if (effs[(int)EType.UnitSelect] == null)
            return;

        // Same as ChangeUnitNormalSelect but without swapping ally circles, for a unit that stays
        // selected.
        effs[(int)EType.UnitSelect].ChangeOwner(mOwner.gameObject);
        //// Set Scale
        SetScale((int)EType.UnitSelect, mOwner.Res_Creature.Scale);
        effs[(int)EType.UnitSelect].PlayEffect(mOwner.transform.localPosition);
    }

    //// Enemy
    public void EnemyNormalSelect(Unit mOwner)
    {
        if (effs[(int)EType.EnemySelect] == null)
            return;

        // Turn Off AllySelectEffect
        effs[(int)EType.AllySelect].TurnOffEffect();

        effs[(int)EType.EnemySelect].ChangeOwner(mOwner.gameObject);
        // Set Scale
        SetScale((int)EType.EnemySelect, mOwner.Res_Creature.Scale);
        effs[(int)EType.EnemySelect].PlayEffect(Vector3.zero);
    }

    //// Ally
    public void AllyNormalSelect(Unit mOwner)
    {
        if (effs[(int)EType.AllySelect] == null)
            return;

        effs[(int)EType.EnemySelect].TurnOffEffect();

        effs[(int)EType.AllySelect].ChangeOwner(mOwner.gameObject);
        // Set Scale
        SetScale((int)EType.AllySelect, mOwner.Res_Creature.Scale);
        effs[(int)EType.AllySelect].PlayEffect(Vector3.zero);
    }

    //// Touch Normal Effect
    public void NormalTouch(Vector3 mTouchPos, GameObject mOwner)
    {
        if (effs[(int)EType.TouchNormal] == null)
            return;

        // Turning off before playing restarts the effect at the new point even while it is still
        // running.
        effs[(int)EType.TouchNormal].TurnOffEffect();
        effs[(int)EType.TouchNormal].PlayEffect(mTouchPos);
    }

    //// Touch CantMove
    public void CantMoveTouch(Vector3 mTouchPos)
    {
        if (effs[(int)EType.CantMove] == null)
            return;

        effs[(int)EType.CantMove].TurnOffEffect();
        effs[(int)EType.CantMove].PlayEffect(mTouchPos);
    }

    public void CancelEnemySelect()
    {
        // Unlike StopEnemySelect, this does not check for a missing effect first.
        effs[(int)EType.EnemySelect].TurnOffEffect();
    }
}
