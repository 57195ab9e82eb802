/*
 * Keeps pools of effect objects per ResEffect index and plays them under given transforms.
 * GetEffect returns an inactive instance for an index, or instantiates one from its resource path,
 * so an instance becomes reusable once deactivated, as DisableEffect does. The Play methods take
 * an instance, put it at the target's origin and activate it, some starting a coroutine that later
 * calls a result delegate. WhiteBack is a separate effect that AttachCamera loads and hangs under
 * the message or UI camera.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class UIEffectManager : Singleton<UIEffectManager>
{
	// UI 이펙트 번호 (ResEffect 의 Index).
	public static class EUIEffect
	{
		public const int HeroTenthTranscend = 7019;			// 초월한 영웅
		public const int VFX_UIGacha_GachaResult = 7030;	// 뽑기 결과
		public const int Equip_Star = 7031;					// 2차 초월한 영웅
		public const int VFX_UIGacha_GachaStart = 7032;		// 뽑기 시작
	}

	/// <summary>
	/// Effect index to every instance created for it; inactive entries are handed out again, and
	/// entries for destroyed objects compare equal to null and are skipped.
	/// </summary>
	Dictionary<int, List<GameObject>> DicEffect = new Dictionary<int, List<GameObject>>();

    public GameObject WhiteBack;
	
	/// <summary>
	/// The first instance persists across scene loads; a later duplicate destroys only its own
	/// component.
	/// </summary>
	protected override void Awake()
	{
        if (s_Instance == null)
        {
            s_Instance = gameObject.GetComponent<UIEffectManager>();
            DontDestroyOnLoad(gameObject);
        }
        else if (s_Instance != this)
        {
            Destroy(this);
        }
    }

    public void AttachCamera()
    {
        if (WhiteBack == null)
        {
            WhiteBack = Instantiate(Resources.Load("Effect/Prefabs/7000/7025_UI_Congratulation") , Vector3.zero , Quaternion.identity )as GameObject;
            SetRenderQueue rq = WhiteBack.AddComponent<SetRenderQueue>();
            // Render queue 3501, one above the 3500 given to pooled effects, so it draws after
            // them.
            rq.renderQueue = 3501;
            WhiteBack.SetActive(false);
        }

        // Looks for the message camera first, then the UI camera. Without either, WhiteBack has no
        // parent and keeps the default layer.
        GameObject Camera = GameObject.FindGameObjectWithTag("UIMsgCamera");
		if (Camera == null)
		{
			Camera = GameObject.FindGameObjectWithTag("UICamera");
		}

        if (Camera != null)
        {
            WhiteBack.transform.parent = Camera.transform;
        }
        else
        {
            WhiteBack.transform.parent = null;
        }

        WhiteBack.transform.localPosition = Vector3.zero;
        if (Camera != null)
        {
            NGUITools.SetLayer(WhiteBack, Camera.layer);
        }
    }

	public GameObject GetEffect(int mIndex, bool bUseRenderQueeu = true, bool bUnitEffect = false)
	{
		if(!DicEffect.ContainsKey(mIndex))
		{
			DicEffect[mIndex] = new List<GameObject> ();
		}
        
		int count = 0;
		// When no inactive instance is found, count ends equal to the list length, so the new
		// instance is appended at that index and returned.
		for (;count < DicEffect[mIndex].Count; count++)
		{
		if (DicEffect[mIndex][count] == null) continue;
			if (DicEffect[mIndex][count].gameObject.activeSelf==false)
			{
				//effect가 비활성 상태 면 이펙트를 리턴해준다.
				return DicEffect[mIndex][count];
			}
		}

        if (count >= DicEffect[mIndex].Count)
        {
            GameObject Effect = Instantiate(Resources.Load( ResouceManager.instance.GetResEffect(mIndex).ResEffectPath), Vector3.zero, Quaternion.identity) as GameObject;
            if (bUseRenderQueeu)
            {
                SetRenderQueue rq = Effect.AddComponent<SetRenderQueue>();
                rq.renderQueue = 3500;
            }
			
			if (bUnitEffect)
			{
				// The SelectUnit layer is set on the effect and its children.
				Utility.Game.SetLayerRecursively(Effect, LayerMask.NameToLayer("SelectUnit"));
			}
			
            DicEffect[mIndex].Add(Effect);
            return DicEffect[mIndex][count];
        }

		return null;
	}

	public void RemoveEffecetData(int mIndex)
	{
		// Drops the index's list; its instances are neither destroyed nor deactivated here.
		DicEffect.Remove(mIndex);
	}

	public void DisableEffect(int mIndex)
	{
		if( DicEffect.ContainsKey(mIndex) == false)
		{
			return;
		}

        if (DicEffect[mIndex] == null)
        {
            return;
        }

        for (int i = 0; i < DicEffect[mIndex].Count; i++)
        {
            if (DicEffect[mIndex][i] == null) continue;
            // Unparenting first means the instance is no longer destroyed along with the transform
            // it was played under.
            DicEffect[mIndex][i].transform.parent = null;
            DicEffect[mIndex][i].SetActive(false);
        }
    }

	public void AllClear()
	{
		foreach(KeyValuePair<int, List<GameObject>> item in DicEffect)
		{
			for(int count = 0; count < item.Value.Count; count ++)
			{
                // Destroy in play mode, DestroyImmediate in edit mode, where Unity does not allow
                // Destroy; lists are emptied but their keys stay.
                if (Application.isPlaying)
                {
                    if (item.Value[count] != null)
                    {
                        item.Value[count].transform.parent = null;
                        Destroy(item.Value[count]);
                    }
                }
                else
                {
                    if (item.Value[count] != null)
                    {
                        DestroyImmediate(item.Value[count]);
                    }
                }
            }
			item.Value.Clear();
		}
	}

    public void PlayLight()
    {
        // AttachCamera must have run so WhiteBack exists. Deactivating first makes SetActive(true)
        // re-enable the effect even when it is already showing.
        if (WhiteBack.activeSelf)
        {
            WhiteBack.SetActive(false);
        }

        WhiteBack.SetActive(true);

    }

	public void PlayParent(int mIndex, Transform tr)
	{
		GameObject Effect = GetEffect(mIndex);
		
		Effect.transform.parent = tr;
		Effect.transform.localPosition = Vector3.zero;
		Effect.SetActive(true);
	}

	public void PlayParentCallBack(int mIndex, Transform tr, float WaitTime, ResultDelegate result)
	{
		GameObject Effect = GetEffect(mIndex);

		Effect.transform.parent = tr;
		Effect.transform.localPosition = Vector3.zero;
		Effect.SetActive(true);

		StartCoroutine(TimeCount(WaitTime, result));
		// Assigning parent keeps the world position, so the effect stays where tr was but no
		// longer follows it. The delegate fires after WaitTime and does not deactivate the effect.
		Effect.transform.parent = transform;
	}

	IEnumerator TimeCount(float t, ResultDelegate result)
	{
		yield return new WaitForSeconds(t);

		if ( result != null) 
		{
			result(true);
		}
	}

	public void PlayMoveCallBack(int mIndex, Transform tr, Vector3 vFrom, Vector3 vTo, float Speed, float MaxTime, ResultDelegate result)
	{
		GameObject Effect = GetEffect(mIndex);
		Effect.transform.parent = tr;
		Effect.transform.localPosition = Vector3.zero;
		Effect.SetActive(true);

		StartCoroutine(FromToMove(Effect.transform, vFrom, vTo, Speed, MaxTime, result));
	}


	IEnumerator FromToMove(Transform tr, Vector3 vFrom, Vector3 vTo, float InSpeed, float InMaxTime , ResultDelegate result)
	{
		// Elapsed time is measured with Time.time, so the loop ends once InMaxTime has passed,
		// whether or not vTo was reached.
		float StartTime = Time.time;
		

		float DeltaSpeed = 0f;
		float Speed = InSpeed;

		tr.localPosition = vFrom;
		while (true)
		{
			if ((Time.time - StartTime)>InMaxTime)
			{
				if ( result != null) 
				{
					result(true);
				}
				yield break;
			}
			// Speed grows by InSpeed each step, so movement speeds up. With InSpeed 1 and a 0.03
			// delta, progress goes 0.03, 0.09, 0.18 and so on, using the current frame's deltaTime
			// rather than the 0.03 s wait.
			DeltaSpeed += Time.deltaTime*Speed;
			Speed += InSpeed;
				if (DeltaSpeed>1f) 
				{
					// Progress past 1 snaps to vTo, and the loop keeps waiting there until
					// InMaxTime runs out.
					tr.localPosition = vTo;
				} 
				else 
				{
					tr.localPosition = Vector3.Lerp(vFrom, vTo, DeltaSpeed);
				}
			yield return new WaitForSeconds(0.03f);
		}
		
	}
}
