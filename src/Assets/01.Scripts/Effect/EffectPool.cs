/*
 * Keeps a list of Effect instances for each effect index. GetEffect hands out the first non-null
 * instance whose bExistOwner is false and marks it owned. If none is free, it instantiates the
 * prefab at the path ResouceManager gives for that index, adds and inits an Effect, and appends
 * it. ForcePrecache creates unowned instances ahead of time, up to 8 per index. Clear and
 * RemoveEffecetData only drop dictionary entries, so the GameObjects remain in the scene.
 */
using UnityEngine;
using System.Collections.Generic;

public class EffectPool : Singleton<EffectPool>
{
	Dictionary<int, List<Effect>> DicEffect = new Dictionary<int, List<Effect>>();

	public static bool bIsEffectQuality = true;

	void OnApplicationQuit()
	{
		Clear();
		
		Singleton<EffectPool>.s_Instance = null;
	}
	public void Clear()
	{
		DicEffect.Clear();
	}

	public Effect GetEffect(int mIndex, GameObject mOwner = null, 
	                        bool bUpdatePos = false, float fUpPos = 0.0f, 
	                        bool bUpdateRot = false, bool bUpdateScale = true)
	{
		// 기존재 여부부터 판단
		if( !DicEffect.ContainsKey(mIndex) )
		{
			DicEffect[mIndex] = new List<Effect>();
		}

		// 이펙트 재활용 검사
		int i;
		for( i = 0; i < DicEffect[mIndex].Count; ++i )
		{
			if( DicEffect[mIndex][i] == null )
				continue;

			if( !DicEffect[mIndex][i].bExistOwner )
			{
				DicEffect[mIndex][i].SetEffectInfo(mOwner, bUpdatePos, fUpPos, bUpdateRot, bUpdateScale);
				// Resetting isActive makes the next PlayEffect call SetActive(true).
				DicEffect[mIndex][i].isActive = false;
				DicEffect[mIndex][i].bExistOwner = true;
				return DicEffect[mIndex][i];
			}
		}

		// 재활용할게 없으면 생성!
		if( i >= DicEffect[mIndex].Count  )
		{
			GameObject go = Instantiate( 	Resources.Load(ResouceManager.instance.GetResEffect( mIndex ).ResEffectPath), Vector3.zero, Quaternion.identity) as GameObject;
			Effect eft = go.AddComponent<Effect>();
			eft.init();
			eft.SetEffectInfo(mOwner, bUpdatePos, fUpPos, bUpdateRot, bUpdateScale);
			eft.transform.parent = transform;
			DicEffect[mIndex].Add( eft );
			DicEffect[mIndex][i].bExistOwner = true;
			return DicEffect[mIndex][i];
		}
		return null;
	}
	
	// 디버깅을 위함
	public int GetPrecachedNum(int mIndex)
	{
		if( DicEffect.ContainsKey(mIndex) )
		{
			return DicEffect[mIndex].Count;
		}
		return 0;
	}

	public void ForcePrecache(int mIndex, int Count = 1)
	{
		// An index of zero or less, or a non-positive count, creates nothing.
		if( mIndex <= 0 || Count <= 0 )
			return;
		
		// 기존재 여부부터 판단
		if( !DicEffect.ContainsKey(mIndex) )
		{
			DicEffect[mIndex] = new List<Effect>();
		}

		// 재활용할게 없으면 생성!
		// 최대 Limit은 8개!
		if( DicEffect[mIndex].Count + Count > 8 )
		{
			Count = 8 - DicEffect[mIndex].Count;
		}

		for( int i = 0; i < Count; ++i )
		{
			GameObject go = Instantiate( 	Resources.Load(ResouceManager.instance.GetResEffect( mIndex ).ResEffectPath), Vector3.zero, Quaternion.identity) as GameObject;
			Effect eft = go.AddComponent<Effect>();
			eft.init();
			// SetEffectInfo is not called here, and bExistOwner stays false, so GetEffect will
			// hand these out later.
			eft.transform.parent = transform;
			DicEffect[mIndex].Add( eft );
		}
	}

	public void RemoveEffecetData( int mIndex )
	{
		DicEffect.Remove(mIndex);
	}
}
