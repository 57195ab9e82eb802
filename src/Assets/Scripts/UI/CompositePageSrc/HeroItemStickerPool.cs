/*
 * Reuses sticker objects across hero buttons instead of making one per button. Each Push first
 * looks for the sticker already owned by the button, then for one owned by the parent given to
 * Init, and only then instantiates a new one, so Init must come first. The pool only grows; Pop
 * clears a button's sticker but keeps it in the list.
 */
using UnityEngine;
using System.Collections.Generic;


public class HeroItemStickerPool
{
	private GameObject					Parent;
	private List<HeroItemSticker>		Pool = new List<HeroItemSticker>();
		
	public HeroItemStickerPool() {}
	
	public void Init(GameObject InParent)
	{
		Parent = InParent;
	}
	
	/// <summary>
	/// Material variant; it searches in the same order as the overload below.
	/// </summary>
	public void Push(GameObject go, bool bMaterial)
	{
		for (int i=0; i<Pool.Count; ++i)
		{
			if (Pool[i].owner == go)
			{
				Pool[i].SetSticker_Material(go, bMaterial);
				return;
			}
		}

		for (int i=0; i<Pool.Count; ++i)
		{
			if (Pool[i].owner == Parent)
			{
				Pool[i].SetSticker_Material(go, bMaterial);
				return;
			}
		}
		
		GameObject obj = Object.Instantiate(Resources.Load("Prefabs/UI/HeroItemButton_Sticker"), Vector3.zero, Quaternion.identity) as GameObject;
		Pool.Add(obj.GetComponent<HeroItemSticker>());
		Pool[Pool.Count-1].Init(Parent);
		Pool[Pool.Count-1].SetSticker_Material(go, bMaterial);
	}
	
	public void Push(GameObject go, byte bJoiningParty, bool bSharedHero)
	{
		for (int i=0; i<Pool.Count; ++i)
		{
			if (Pool[i].owner == go)
			{
				Pool[i].SetSticker(go, bJoiningParty, bSharedHero);
				return;
			}
		}

		// Next, takes a sticker whose owner is Parent rather than a button.
		for (int i=0; i<Pool.Count; ++i)
		{
			if (Pool[i].owner == Parent)
			{
				Pool[i].SetSticker(go, bJoiningParty, bSharedHero);
				return;
			}
		}
		
		// Nothing was free, so a new sticker is made, bound to Parent, then assigned to the
		// button.
		GameObject obj = Object.Instantiate(Resources.Load("Prefabs/UI/HeroItemButton_Sticker"), Vector3.zero, Quaternion.identity) as GameObject;
		Pool.Add(obj.GetComponent<HeroItemSticker>());
		Pool[Pool.Count-1].Init(Parent);
		Pool[Pool.Count-1].SetSticker(go, bJoiningParty, bSharedHero);
	}
	
	/// <summary>
	/// Does nothing for a button that has no sticker.
	/// </summary>
	public void Pop(GameObject go)
	{
		for (int i=0; i<Pool.Count; ++i)
		{
			if (Pool[i].owner == go)
			{
				Pool[i].Clear();
				return;
			}
		}
	}
}
