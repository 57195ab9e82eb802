/*
 * Pooled NGUI panels show an HP bar, level label and up to eight buff icons above units that are
 * not friends. Active reuses the panel already showing that unit, then takes any free one, then
 * adds a new one. Each show keeps the panel alive for the unit's DisableSecond. A coroutine calls
 * Tick every 0.1 s to refresh the HP fill and icons and to fade and expire panels, while Update
 * repositions them every frame. If bIsAlwaysShowHPBar is set, each tick pushes back the expiry of
 * panels whose owner is alive.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class UnitInfoHUDManager : Singleton<UnitInfoHUDManager>
{
    #region InnerClass
    class UnitInfoHUD : IDisposable
    {
        public Unit Owner;


        public float EndTime;    // 제거시간

        public bool bIsActive;

        Transform cachedTransfrom;
		GameObject Panel_Object;
		UIPanel Panel;
        UISprite HPBar;

	    UISprite[] Buffer;
	    UILabel		LbLevel;

        float HeightScale;

        public UnitInfoHUD(float fHeightScale)
        {
            HeightScale = fHeightScale;
			
			Panel_Object = Instantiate(Resources.Load("Prefabs/UI/Panel_UnitInfo")) as GameObject;
			
			// Needs a scene object named "UnitInfoPanel" as the parent; the local transform is
			// reset so the panel sits at the parent's origin.
			Panel_Object.transform.parent = GameObject.Find("UnitInfoPanel").transform;
			Panel_Object.transform.localPosition = Vector3.zero;
			Panel_Object.transform.localRotation = Quaternion.identity;
			Panel_Object.transform.localScale = Vector3.one;
			
			cachedTransfrom = Panel_Object.transform;
			Panel = Panel_Object.GetComponent<UIPanel>();
            HPBar = Panel_Object.transform.FindChild("HPBar").gameObject.GetComponent<UISprite>();
			LbLevel = Panel_Object.transform.FindChild("LB_Level").gameObject.GetComponent<UILabel>();
								
			Buffer = new UISprite[ 8 ];
			for( int i = 0; i < 8; i++ )
			{
				Buffer[ i ] = cachedTransfrom.FindChild("Buff" + ( i + 1 ) ).gameObject.GetComponent<UISprite>();
			}
			
			Panel_Object.SetActive(false);
        }

		/// <summary>
		/// A dead or missing owner is not extended, so its panel still expires and is returned.
		/// </summary>
		public void ExtendTime()	// 무조건 표시될 경우 갱신
		{
			if( Owner == null || Owner.bIsDied )
				return;
			EndTime = Time.time + Owner.DisableSecond;
		}

        public void Set( Unit ut, bool bShowBuffIcon=true)
        {
            Owner = ut;
            bIsActive = true;

			Panel_Object.SetActive(true);
            EndTime = Time.time + Owner.DisableSecond;
			
			// Team 0 gets the green bar sprite; every other team gets the red one.
			if( ut.TeamIndex == 0 )
			{
				HPBar.spriteName = "HP-2-G";
			}
			else
			{
				HPBar.spriteName = "HP-2-R";
			}
					
			LbLevel.text = Owner.Level.ToString();
			
			if( bShowBuffIcon == false )
			{
				HideBuffIcon();
			}

            Tick();
            UpdatePosition();
        }

		/// <summary>
		/// Anchors the panel horizontally halfway between the screen points of the unit's feet and
		/// head, at the head's height. It then shifts the origin to the screen centre and scales
		/// into UI units. For example, with HeightScale 0.667, a point at (1500, 900) on a
		/// 1920x1080 screen becomes (540, 360), then (360, 240).
		/// </summary>
		public void UpdatePosition()
		{
			if( bIsActive == false )
				return;
			
			Vector3 FeetPos = Owner.GetFeetPosition();
			Vector3 HeadPos = FeetPos;
			HeadPos.y += Owner.GetHeight();
			
			FeetPos = Camera.main.WorldToScreenPoint(FeetPos);
			FeetPos.z = 0;
			HeadPos = Camera.main.WorldToScreenPoint(HeadPos);
			
			FeetPos.x += HeadPos.x;
			FeetPos.x *= 0.5f;
			FeetPos.y = HeadPos.y;
			
			FeetPos.x -= Screen.width * 0.5f;
			FeetPos.y -= Screen.height * 0.5f;			
			FeetPos.x *= HeightScale;
			FeetPos.y *= HeightScale;
			
			cachedTransfrom.localPosition = FeetPos;
		}

		public void HideBuffIcon()
		{
			for( int i = 0; i < 8; i++ )
			{
				Buffer[i].gameObject.SetActive( false );
			}
		}

		/// <summary>
		/// Fills icon slots in order with buffs that choose to show, stops at eight, and hides the
		/// unused slots that follow.
		/// </summary>
		public void ShowBuffIcon()
		{
			if( Owner == null )
				return;
			
			int iCount = 0;
			for( int i = 0; i < Owner.Buffer.Count; i++ )
			{
				if( Owner.Buffer[ i ].IsShowBuffIcon( Owner ) )
				{
					if( Buffer[ iCount ].gameObject.activeSelf == false )
					{
						Buffer[ iCount ].gameObject.SetActive( true );
					}
					Buffer[ iCount ].spriteName = Owner.Buffer[ i ].Res_Skill.IconName;
					++iCount;
					
					if( iCount >= 8 )
						break;
				}
			}
			
			for( int i = iCount; i < 8; i++ )
			{
				if( Buffer[ i ].gameObject.activeSelf )
				{
					Buffer[ i ].gameObject.SetActive( false );
				}
			}
		}

        public void Tick()
        {
            if (bIsActive == false)
                return;

            HPBar.fillAmount = Owner.GetHPRate();
			
			if (UnitInfoHUDManager.instance.bIsShowBuffIcon)
			{
				ShowBuffIcon();
			}

            if (Time.time > EndTime)
            {
                Return();
            }
            else
            {
                // Alpha stays 1 until the last second, then falls with the remaining time, e.g.
                // 0.4 s left gives 0.4.
                float fAlpha = Mathf.Min(1f, EndTime - Time.time);
                Panel.alpha = fAlpha;
            }
        }

        public void Return()
        {
            bIsActive = false;
            EndTime = 0f;
            Owner = null;

            Panel_Object.SetActive(false);	

            HideBuffIcon();
        }

        public void Dispose()
        {
            Owner = null;

            GC.SuppressFinalize(this);
        }
    }
    #endregion

    int InitCount;

    float HeightScale;

    bool bIsStarted = false;

    List<UnitInfoHUD> Pool = new List<UnitInfoHUD>();

    public bool bIsAlwaysShowHPBar;

    void Start()
    {
		UIRoot uiRoot = GameObject.FindGameObjectWithTag("UIRoot").GetComponent<UIRoot>();
		// Ratio of the UIRoot's fixed height to the real screen height, used to turn screen pixels
		// into UI units.
		HeightScale = (float)uiRoot.manualHeight / (float)Screen.height;

        for( int i = 0; i < InitCount; ++i )
        {
            Pool.Add(new UnitInfoHUD(HeightScale));
        }

        StartCoroutine(StartManager());
        bIsStarted = true;
    }
    IEnumerator StartManager()
    {
        while (true)
        {
            Tick();

            yield return new WaitForSeconds(0.1f);
        }
    }

    public void Dummy()
    { }

    public override void Init()
    {
        InitCount = 10;
    }

	public bool bIsShowBuffIcon = false;
	
	public void SetAlwaysShowHPBar(bool b)
	{
		bIsAlwaysShowHPBar = b;
	}
	
	public void SetShowBuffIcon( bool b )
	{
		bIsShowBuffIcon = b;
		
		if (bIsShowBuffIcon == false)
		{
			for( int i = 0; i < Pool.Count; i++ )
			{
				Pool[i].HideBuffIcon();
			}			
		}
		else
		{
			for( int i = 0; i < Pool.Count; i++ )
			{
				Pool[i].ShowBuffIcon();
			}
		}
	}
	
    public void Active(Unit ut)
    {
        // Units with IsFriend equal to 1 never get a panel, and nothing is shown until Start has
        // built the pool.
        if (ut.IsFriend == 1)
            return;

        if (bIsStarted == false)
            return;

        int i = 0;
        for (i = 0; i < Pool.Count; i++)
		{
			// Matching the owner first means a unit hit again refreshes its panel instead of
			// getting a second one.
			if ( Pool[i].Owner == ut )
			{
                Pool[i].Set(ut, bIsShowBuffIcon);
                return;
            }
        }

        for (i = 0; i < Pool.Count; i++)
        {
            if (Pool[i].bIsActive == false)
            {
                Pool[i].Set(ut, bIsShowBuffIcon);
                return;
            }
        }

        Pool.Add(new UnitInfoHUD(HeightScale));
        Pool[Pool.Count - 1].Set(ut, bIsShowBuffIcon);
    }

    void Tick()
    {
        for (int i = 0; i < Pool.Count; i++)
        {
			if ( bIsAlwaysShowHPBar == true )
			{
				Pool[i].ExtendTime();
			}
            Pool[i].Tick();			
        }
    }

    void Update()
    {
        for (int i = 0; i < Pool.Count; i++)
        {
            Pool[i].UpdatePosition();			
        }
    }

    public void Clear()
    {
        for (int i = 0; i < Pool.Count; i++)
        {
            Pool[i].Dispose();
        }

        Pool.Clear();
    }
}
