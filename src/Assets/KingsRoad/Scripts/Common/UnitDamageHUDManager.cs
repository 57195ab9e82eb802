/*
 * Floating numbers for attacks, damage taken and heals are shown from a reusable pool of GUIText
 * objects. Active is ignored unless bIsShow is set; otherwise it takes the first inactive entry or
 * adds a new one, so the pool grows without limit under load. Each entry is placed above its unit
 * in viewport space when set. Update lifts it 0.2 viewport units over 0.8 s every frame, while a
 * coroutine calls Tick every 0.1 s to fade it and return it to the pool. Every entry shares the
 * two fonts loaded in Start.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class UnitDamageHUDManager : Singleton<UnitDamageHUDManager>
{
    public enum UDH_Type
    {
        Attack,
        Damage,
        Heal
    }

    #region InnerClass
    /// <summary>
    /// One pooled text: Set fills it in, UpdatePosition and Tick animate it, and Return frees it
    /// for reuse.
    /// </summary>
    class UnitDamageHUD : IDisposable
    {
        public Unit Owner;

        float fHeight;

        /// <summary>
        /// Lifetime in seconds, measured from StartTime, not an absolute time.
        /// </summary>
        public float EndTime;    // 제거시간

        public bool bIsActive;
        public UDH_Type Type;


        float HeightScale;
        float StartTime;

        Transform cachedTransfrom;
        GUIText damageText;

        Font SmallFont, LargFont;

        TweenScale tweenScale;
        Vector3 StartPos;

        public UnitDamageHUD(float fHeightScale, Font InSmall, Font IntLarge)
        {
            HeightScale = fHeightScale;

            SmallFont = InSmall;
            LargFont = IntLarge;

            // The scale is multiplied by HeightScale once, when the entry is created.
            GameObject NewDamage = Instantiate( Resources.Load( "Prefabs/UI/DamageText" ) ) as GameObject;

            cachedTransfrom = NewDamage.transform;


            Vector3 vScale = cachedTransfrom.localScale;
            vScale *= HeightScale;
            cachedTransfrom.localScale = vScale;

            damageText = NewDamage.GetComponent<GUIText>();
            damageText.gameObject.SetActive(false);
        }

        /// <summary>
        /// Critical hits use the large font. Amounts are rounded up, so 12.3 shows as "13"; a
        /// negative attack or damage amount shows "Miss". Heals get a "+" prefix and no Miss case.
        /// </summary>
        public void Set(Unit ut, float fAmount, UDH_Type InType, bool bIsCritical)
        {
            Owner = ut;
            bIsActive = true;

            StartTime = Time.time;
            EndTime = 0.8f;
            damageText.gameObject.SetActive(true);
            fHeight = 0;

            Type = InType;
            if (bIsCritical)
            {
                damageText.font = LargFont;
            }
            else
            {
                damageText.font = SmallFont;
            }


            Color col = Color.white;
            switch (Type)
            {
                case UDH_Type.Attack:
                    {
                        if (fAmount >= 0f)
                        {
                            // stringBuilder2 is shared, so it is emptied both before and after use
                            // to leave nothing behind for other callers.
                            Utility.Game.stringBuilder2.Length = 0;
                            Utility.Game.stringBuilder2.AppendFormat("{0}", Mathf.CeilToInt(fAmount));
                            damageText.text = Utility.Game.stringBuilder2.ToString();
                            Utility.Game.stringBuilder2.Length = 0;
                        }
                        else
                        {
                            damageText.text = "Miss";
                        }
                        col = Color.white;
                    }
                    break;
                case UDH_Type.Damage:
                    {
                        if (fAmount >= 0f)
                        {
                            Utility.Game.stringBuilder2.Length = 0;
                            Utility.Game.stringBuilder2.AppendFormat("{0}", Mathf.CeilToInt(fAmount));
                            damageText.text = Utility.Game.stringBuilder2.ToString();
                            Utility.Game.stringBuilder2.Length = 0;
                        }
                        else
                        {
                            damageText.text = "Miss";
                        }
                        col = Color.red;
                    }
                    break;
                case UDH_Type.Heal:
                    {
                        Utility.Game.stringBuilder2.Length = 0;
                        Utility.Game.stringBuilder2.AppendFormat("+{0}", Mathf.CeilToInt(fAmount));
                        damageText.text = Utility.Game.stringBuilder2.ToString();
                        Utility.Game.stringBuilder2.Length = 0;
                        col = Color.green;
                    }
                    break;

            }
            damageText.color = col;


            // Calling Tick here is harmless because StartTime was just set, so the elapsed time is
            // near 0 and no fade applies yet.
            Tick();

            Vector3 Pos = Owner.GetFeetPosition();
            Pos.y += Owner.GetHeight();
            Pos.y += fHeight;

            Vector3 ScreenPos = Camera.main.WorldToViewportPoint(Pos);

            StartPos = ScreenPos;
            cachedTransfrom.localPosition = ScreenPos;
        }

        public void UpdatePosition()
        {
            if (bIsActive == false)
                return;

            Vector3 Pos = cachedTransfrom.localPosition;
            // The y value goes from StartPos.y to StartPos.y + 0.2 across EndTime; after that,
            // Lerp clamps it at the top.
            Pos.y = Mathf.Lerp(StartPos.y, StartPos.y + 0.2f, ( Time.time - StartTime ) / EndTime );
            cachedTransfrom.localPosition = Pos;
        }

        public void Tick()
        {
            if (bIsActive == false)
                return;

            float fGap = Time.time - StartTime;
            if (fGap > EndTime)
            {
                Return();
            }
            else if (fGap > 0.3f)
            {
                float a = Mathf.Lerp( 1.5f, 0f, ( fGap - 0.3f ) / ( EndTime - 0.3f) );

                Color col = damageText.color;
                col.a = a;

                damageText.color = col;
            }
        }

        /// <summary>
        /// Marks the entry free for Active and hides it; fonts and text stay for reuse.
        /// </summary>
        public void Return()
        {
            bIsActive = false;
            EndTime = 0f;
            Owner = null;
            fHeight = 0f;
            damageText.gameObject.SetActive(false);
        }

        public void Dispose()
        {
            Owner = null;
            damageText = null;

            GC.SuppressFinalize(this);
        }
    }
    #endregion

    int InitCount;

    float HeightScale;

    List<UnitDamageHUD> Pool = new List<UnitDamageHUD>();

    Font Large;
    Font Small;
    public bool bIsShow = false;

    void Start()
    {
        Large = Resources.Load("Font/Win_DamageFont") as Font;
        Small = Resources.Load("Font/Win_DamageFontSmall") as Font;
        HeightScale = 1f;

        // InitCount is set to 30 in Init; if Init has not run by now, it is still 0, the pool
        // starts empty and Active fills it on demand.
        for( int i = 0; i < InitCount; ++i )
        {
            Pool.Add(new UnitDamageHUD(HeightScale, Small, Large));
        }

        StartCoroutine(StartManager());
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
        InitCount = 30;
    }

    public void Active(Unit ut, float fAmount, UDH_Type InType, bool bIsCritical = false)
    {
        if (bIsShow == false)
            return;

        for (int i = 0; i < Pool.Count; i++)
        {
            if (Pool[i].bIsActive == false)
            {
                Pool[i].Set(ut, fAmount, InType, bIsCritical);
                return;
            }
        }

        Pool.Add(new UnitDamageHUD(HeightScale, Small, Large));
        Pool[Pool.Count - 1].Set(ut, fAmount, InType, bIsCritical);
    }

    void Tick()
    {
        for (int i = 0; i < Pool.Count; i++)
        {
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

    /// <summary>
    /// Disposes every entry and empties the pool; the font fields are cleared as well.
    /// </summary>
    public void Clear()
    {
        for (int i = 0; i < Pool.Count; i++)
        {
            Pool[i].Dispose();
        }

        Pool.Clear();

        Large = null;
        Small = null;
    }
}
