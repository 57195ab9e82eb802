/*
 * Forwards animation events to the assigned Unit's Attack and ResponseSkill; events are ignored
 * while ut is unset.
 */
using UnityEngine;

public class AnimationNotify : MonoBehaviour {

    [HideInInspector]
    public Unit ut;

    private void AttackEvent()
    {
        if (ut != null)
        {
            ut.Attack(); 
        }
    }

    private void SkillEvent()
    {
        if (ut != null)
        {
            ut.ResponseSkill();
        }
    }
}
