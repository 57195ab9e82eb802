/*
 * Runs one pooled visual effect. init hides the object, moves any child TrailRenderer under the
 * EffectPool transform and clears any ParticleEmitter. SetEffectInfo binds an owner, and
 * PlayEffect shows the effect at a local position, optionally with a timeout. TurnOffEffect hides
 * it again and clears bExistOwner, which EffectPool reads to choose a reusable instance.
 * FixedUpdate restores the trail length after a short delay, turns the effect off once the owner
 * Unit has died, and copies the owner's position and rotation when asked.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Effect : MonoBehaviour
{
	Transform cachedTransform;

	GameObject Owner;
	Unit UnitOwner = null;
	bool bUpdateLoc;
	bool bUpdateRot;
	float fUpPos;
	float TrailTimer = 0.1f;

	public bool isActive;
	public bool bExistOwner;

	TrailRenderer Trail;
	float SavedTrailTime;

	ParticleEmitter PE;

	Vector3 vPos;

	public void init()
	{
		cachedTransform = transform;

		transform.parent = cachedTransform;

		Trail = gameObject.GetComponentInChildren<TrailRenderer>();

		if( Trail != null )
		{
			// The trail is detached from this object, so it does not move with it; FixedUpdate
			// places it by hand while bUpdateLoc is set.
			Trail.transform.parent = Singleton<EffectPool>.instance.transform;
			Trail.transform.localPosition = Vector3.zero;
			SavedTrailTime = Trail.time;
			// A time of -1 marks the trail as freshly reset. FixedUpdate waits for TrailTimer (0.1
			// s) to run out before putting SavedTrailTime back.
			Trail.time = -1.0f;
			Trail.gameObject.SetActive(false);
		}

		PE = gameObject.GetComponentInChildren<ParticleEmitter>();

		if( PE != null )
		{
			PE.ClearParticles();
		}

		gameObject.SetActive(false);
		isActive = false;
	}

	/// <summary>
	/// Any deactivation, including one done from outside TurnOffEffect, releases the effect so the
	/// pool can hand it out again.
	/// </summary>
	void OnDisable()
	{
		bExistOwner = false;
		isActive = false;
	}

	public void SetEffectInfo(GameObject InOwner, 
	                          bool InUpdateLoc = false, 
	                          float InUpPos = 0.0f, 
	                          bool InUpdateRot = false, bool bUpdateScale = true )
	{
		Owner = InOwner;

		// 스케일링 조정.
		cachedTransform.localScale = Vector3.one;
		UnitOwner = null;

		if( Owner != null && bUpdateScale )
		{
			cachedTransform.localScale = Owner.transform.localScale;
			UnitOwner = Owner.GetComponent<Unit>();
		}

		bUpdateLoc = InUpdateLoc;
		bUpdateRot = InUpdateRot;
		fUpPos = InUpPos;
	}

	public void TurnOffEffect()
	{
		if( Trail != null )
		{
			Trail.time = -1.0f;
			Trail.gameObject.SetActive(false);
		}

		if( PE != null )
		{
			PE.ClearParticles();
		}

		gameObject.SetActive(false);

		isActive = false;
		bExistOwner = false;
	}

	public void ChangeOwner(GameObject mOwner)
	{
		Owner = mOwner;
	}

	public bool PlayEffect(Vector3 mLocation)
	{
		// When EffectPool.bIsEffectQuality is false, effects on layer 17 are not shown. Returning
		// false tells callers, including the timed overload, that nothing started.
		if( !EffectPool.bIsEffectQuality && gameObject.layer == 17 )
			return false;

		transform.localPosition = mLocation;

		if( Trail != null )
		{
			Trail.time = -1.0f;
			TrailTimer = 0.1f;
			Trail.gameObject.SetActive(true);
		}

		if( isActive == false )
		{
			gameObject.SetActive(true);
		}
		isActive = true;

		return true;
	}

	public bool PlayEffect(Vector3 mLocation, float fSec)
	{
		if( PlayEffect(mLocation) )
		{
			// Stopping by name first restarts the timeout on a replay. For example, PlayEffect(p,
			// 2) at 0 s and again at 1.5 s turns the effect off at 3.5 s.
			this.StopCoroutine("EffectContinue");
			this.StartCoroutine("EffectContinue", fSec);			
			return true;
		}
		return false;
	}
	
	IEnumerator EffectContinue(float InSec)
	{
		yield return new WaitForSeconds(InSec);
		TurnOffEffect();
	}

	void FixedUpdate()
	{
		// 파티클은 나오는 방출구의 Orgin값과 연결되기 때문에,
		// 정상속도로 복원해 줌
		if( Trail != null )
		{
			// The exact comparison works because -1.0f is only ever assigned, never computed.
			if( Trail.time == -1.0f )
			{
				TrailTimer -= Time.fixedDeltaTime;
				if( TrailTimer < 0.0f )
				{
					Trail.time = SavedTrailTime;
				}
			}
		}

		if( UnitOwner != null && UnitOwner.bIsDied )
		{
			TurnOffEffect();
		}

		// This needs Owner to be non-null whenever bUpdateLoc or bUpdateRot is true.
		if( bUpdateLoc )
		{
			vPos = Owner.transform.localPosition;
			vPos.y += fUpPos;
			cachedTransform.localPosition = vPos;

			// 파티클은 나오는 방출구의 Orgin값과 연결되기 때문에,
			// 높이를 따로 해 줌
			if( Trail != null )
			{
				Trail.transform.position = vPos;
			}
		}

		if( bUpdateRot )
		{
			cachedTransform.rotation = Owner.transform.rotation;

			// 일단 트레일은 회전을 하지 않으므로...
		}
	}
}
