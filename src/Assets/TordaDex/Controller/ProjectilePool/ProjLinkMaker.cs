/*
 * Base for pooled links that tie a chain of units together with one effect per target. Subclasses
 * fill Targets through AddTarget and start the chain in PlayProjectile; here those methods do
 * nothing, and AddTarget returns false.
 */
using UnityEngine;
using System.Collections.Generic;

public class ProjLinkMaker : MonoBehaviour
{
	protected Unit Owner;
	protected GameController GC;
	protected Skill skill;

	protected Vector3 vScale;
	protected Vector3 vOriginScale;

	protected bool bStart;
	protected class STarget
	{
		public Effect eff;
		public Vector3 vPoint;
		public Unit Target;
	}

	protected List<STarget> Targets = new List<STarget>();

	public virtual void Init()
	{

	}

	/// <summary>
	/// Does nothing when the link never started and holds no targets. Otherwise it restores each
	/// effect mesh to vOriginScale, turns the effect off, then empties Targets.
	/// </summary>
	public virtual void DataClear()
	{
		if (!bStart && Targets.Count <= 0)
			return;

		for (int i = 0; i < Targets.Count; i++)
		{
			if (Targets[i].eff != null)
			{
				MeshRenderer meshr = Targets[i].eff.GetComponentInChildren<MeshRenderer>();
				if (meshr != null)
					meshr.transform.localScale = vOriginScale;
				Targets[i].eff.TurnOffEffect();
			}
		}

		Targets.Clear();

		bStart = false;
	}

	/// <summary>
	/// Clears data before deactivating, so a reused link starts with no targets.
	/// </summary>
	protected virtual void ReturnLink()
	{
		DataClear();

		if (gameObject.activeSelf)
			gameObject.SetActive(false);
	}

	public virtual bool AddTarget(Unit ut, float fArg = 0f)
	{
		return false;
	}

	public virtual void PlayProjectile(GameController InGC, Unit InOwner, Skill InSkill)
	{

	}

	public virtual void ForceDeactiveLink()
	{

	}	
}
