/*
 * Gives the owner a delayed rebirth through a helper unit. StartSkill spawns a unit of iResIndex
 * at height 10000 and kills it at once. When the owner dies, a coroutine revives the helper a
 * second later and starts a countdown. If the countdown ends, Tick revives the owner with
 * fReviveHPRate of max HP and kills the helper again. If the helper dies first, the owner's
 * bCanRebirth is cleared.
 */
using UnityEngine;
using System.Collections;

public class Skill_rebirth : Skill
{
    int iResIndex;

    CryptoFloat encrypted_fForSeconds = new CryptoFloat("Skill_rebirth_For");
    float fForSeconds
    {
        get { return encrypted_fForSeconds.value; }
        set { encrypted_fForSeconds.value = value; }
    }
    CryptoFloat encrypted_fReviveHPRate = new CryptoFloat("Skill_rebirth_HPRate");
    float fReviveHPRate
    {
        get { return encrypted_fReviveHPRate.value; }
        set { encrypted_fReviveHPRate.value = value; }
    }

    /// <summary>
    /// Helper unit spawned once in StartSkill. Tick does nothing while it is null.
    /// </summary>
    Unit egg;
    /// <summary>
    /// Game time at which the owner comes back. It only matters while bActiveEgg is true.
    /// </summary>
    float ReviveTimes;
    bool bActiveEgg;


    public override void Init(ResSkill rs, string strAnim, Unit InOwner, GameController InGC)
    {
        base.Init(rs, strAnim, InOwner, InGC);
        iResIndex = (int)rs.Param_1;
        fForSeconds = rs.Param_2;
        // Param_3 is a percentage, so 40 revives the owner with 0.4 of max HP.
        fReviveHPRate= rs.Param_3 / 100.0f;
		bIsAutoSkill = true;
    }

    protected override void StartSkill()
    {
        egg = GC.Spawn(iResIndex, Owner.GetTeamIndex(), new Vector3(0, 10000, 0), Quaternion.identity, Owner);
		egg.DisableSecond = 0;
        egg.Died();
        Owner.bCanRebirth = true;
        bActiveEgg = false;
        AddTarget(Owner);
    }

	public override void Action()
	{
	}
	
    public override void PostTakeDamage(Unit Attacker, Unit Victim, ref float fDamage, ref bool IsCritical, Skill sk)
    {
        // The coroutine only starts while bCanRebirth holds, and Tick clears that flag when the
        // helper is killed first.
        if (Victim.bIsDied == true && Victim.bCanRebirth == true && gameObject.activeSelf == true)
        {
            StartCoroutine(ReviveTimeCount());
        }
    }
    IEnumerator ReviveTimeCount()
    {
        yield return new WaitForSeconds(1.0f);
		egg.DisableSecond = 1;
        egg.Revive(0);
        // With fForSeconds 5, the owner returns about six seconds after death: one second of delay
        // plus five.
        ReviveTimes = Time.time + fForSeconds;
        bActiveEgg = true;
    }

    /// <summary>
    /// Re-arms rebirth whenever this override is called, including after a death where the helper
    /// was killed first.
    /// </summary>
    public override void Revive(Unit ut)
    {
        Owner.bCanRebirth = true;
    }

    protected override void Tick()
    {
        if(egg == null)
        {
            return;
        }
        if (bActiveEgg == true)
        {
            if (ReviveTimes < Time.time)
            {
                // bCanRebirth is cleared around Owner.Revive and set again afterwards, and
                // bActiveEgg is reset so this branch runs once per death.
                Owner.bCanRebirth = false;
                Owner.Revive(Owner.GetMaxHP() * fReviveHPRate);
                Owner.bCanRebirth = true;
                bActiveEgg = false;

                egg.Died();
            }
            else
            {
                // If the helper was killed before the countdown ended, the owner stays dead and
                // loses bCanRebirth.
                if (egg.bIsDied == true)
                {
                    Owner.bCanRebirth = false;
                    bActiveEgg = false;
                    return;
                }

            }
        }
    }

}
