/*
 * Shows a short-lived, fading info panel above units and keeps it in place on screen. Active is
 * the entry point: it extends a panel already showing for that unit, reuses an idle one, or adds a
 * new one to the pool. Start builds the first panels and starts a coroutine that runs Tick every
 * 0.1 seconds, which fades or hides each panel. Update moves every active panel to its unit each
 * frame. Calls to Active are ignored until Start has run, because HeightScale is set there.
 */
using UnityEngine;
using System.Collections.Generic;

public class FriendInfoHUDManager : Singleton<FriendInfoHUDManager>
{
    List<FriendInfoHUD> Pool = new List<FriendInfoHUD>();
    /// <summary>
    /// Ratio of UIRoot manual height to screen pixels, which turns screen offsets into UI units;
    /// e.g. 720 / 1080 ≈ 0.667.
    /// </summary>
    float HeightScale;
    int InitCount;

    bool bIsStarted = false;

    void Start()
    {
        var Root = GameObject.FindGameObjectWithTag("UIRoot").GetComponent<UIRoot>();
        HeightScale = (float)Root.manualHeight / Screen.height;

        // InitCount comes from Init, so Init must run before Start for any panels to be pre-made.
        for (var i = 0; i < InitCount; ++i)
        {
            Pool.Add(new FriendInfoHUD(HeightScale));
        }

        StartCoroutine(StartManager());
        bIsStarted = true;
    }

    System.Collections.IEnumerator StartManager()
    {
        for (; ; )
        {
            Tick();
            yield return new WaitForSeconds(0.1f);
        }
    }

    public void Dummy()
    {
    }

    public override void Init()
    {
        InitCount = 1;
    }

    public void Active(Unit ut)
    {
        if (!bIsStarted)
            return;

        for (var i = 0; i < Pool.Count; ++i)
        {
            if (Pool[i].Owner == ut)
            {
                Pool[i].ExtendTime();
                return;
            }
        }

        // No panel owns this unit yet, so take the first idle one; Return clears Owner, so idle
        // panels never match the first loop.
        for (var i = 0; i < Pool.Count; ++i)
        {
            if (Pool[i].bIsActive == true)
                continue;

            Pool[i].Set(ut);
            return;
        }

        // Every panel is busy, so the pool grows by one and keeps that size.
        Pool.Add(new FriendInfoHUD(HeightScale));
        Pool[Pool.Count - 1].Set(ut);
    }

    void Tick()
    {
        for (var i = 0; i < Pool.Count; ++i)
        {
            Pool[i].Tick();
        }
    }

    void Update()
    {
        for (var i = 0; i < Pool.Count; ++i)
        {
            Pool[i].UpdatePosition();
        }
    }

    /// <summary>
    /// Disposing only drops each Owner; the pool is then emptied, and Active will add new panels on
    /// demand.
    /// </summary>
    public void Clear()
    {
        for (var i = 0; i < Pool.Count; ++i)
        {
            Pool[i].Dispose();
        }

        Pool.Clear();
    }

    class FriendInfoHUD : System.IDisposable
    {
        public Unit Owner;
        /// <summary>
        /// Time.time at which the panel hides; it also sets the fade, since alpha is the seconds
        /// left, capped at 1.
        /// </summary>
        public float EndTime = 0.0f;
        Transform cachedTransform;

        GameObject Panel_Object;
        UIPanel Panel;
        float HeightScale;

        public bool bIsActive = false;

        public FriendInfoHUD(float fHeightScale)
        {
            HeightScale = fHeightScale;
            ResetPrefab();
        }

        void ResetPrefab()
        {
            if (Panel_Object != null)
            {
                GameObject.DestroyImmediate(Panel_Object);
                Panel_Object = null;
            }

            // Each call replaces the old panel object with a new copy of the prefab under
            // UnitInfoPanel, hidden until Set shows it.
            Panel_Object = GameObject.Instantiate(Resources.Load("Prefabs/UI/FriendInfoHUD")) as GameObject;
            Panel_Object.transform.parent = GameObject.Find("UnitInfoPanel").transform;
            Panel_Object.transform.localPosition = Vector3.zero;
            Panel_Object.transform.localRotation = Quaternion.identity;
            Panel_Object.transform.localScale = Vector3.one;

            cachedTransform = Panel_Object.transform;
            Panel = Panel_Object.GetComponent<UIPanel>();
            Panel_Object.SetActive(false);
        }

        public void ExtendTime()
        {
            // A dead or missing owner is not extended, so its panel fades out and is returned by
            // Tick.
            if (Owner == null || Owner.bIsDied == true)
                return;

            EndTime = Time.time + 3.0f;
        }

        public void Set(Unit ut)
        {
            ResetPrefab();

            Owner = ut;
            bIsActive = true;
            Panel_Object.SetActive(true);
            EndTime = Time.time + 3.0f;

            // Ticking and placing at once gives the new panel its alpha and position before the
            // next coroutine step or Update.
            Tick();
            UpdatePosition();
        }

        public void UpdatePosition()
        {
            if (!bIsActive)
                return;

            Vector3 FeetPosition = Owner.GetFeetPosition();
            Vector3 HeadPosition = FeetPosition;
            HeadPosition.y += Owner.GetHeight() + 5.0f;

            FeetPosition = Camera.main.WorldToScreenPoint(FeetPosition);
            FeetPosition.z = 0;

            HeadPosition = Camera.main.WorldToScreenPoint(HeadPosition);
            // x is the midpoint of the feet and head screen x, y is the head's screen y; e.g. feet
            // x 400 and head x 420 give 410, and on a 1280-wide screen the centring below gives
            // -230, scaled by 0.667 to about -153.
            FeetPosition.x += HeadPosition.x;
            FeetPosition.x *= 0.5f;
            FeetPosition.y = HeadPosition.y;

            FeetPosition.x -= Screen.width * 0.5f;
            FeetPosition.y -= Screen.height * 0.5f;

            FeetPosition.x *= HeightScale;
            FeetPosition.y *= HeightScale;
            cachedTransform.localPosition = FeetPosition;
        }

        public void Tick()
        {
            if (!bIsActive)
                return;

            if (Time.time > EndTime)
            {
                Return();
            }
            else
            {
                // Over the last second alpha falls with the time left; e.g. 0.4 s left gives alpha
                // 0.4, in steps of 0.1 s from the coroutine.
                float Alpha = Mathf.Min(1.0f, EndTime - Time.time);
                Panel.alpha = Alpha;
            }
        }

        public void Return()
        {
            bIsActive = false;
            EndTime = 0.0f;
            Owner = null;
            Panel_Object.SetActive(false);
        }

        public void Dispose()
        {
            Owner = null;
            System.GC.SuppressFinalize(this);
        }
    }
}
