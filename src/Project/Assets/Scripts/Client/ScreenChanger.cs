/*
 * Switches between UI screens with a full-screen texture fade and keeps track of screens on a
 * static stack shared by every instance. Each stack entry pairs a screen state with a delegate
 * that is called with true to show the screen and false to hide it. AddRootDelegate must seed the
 * bottom entry first. PushUItack and PopUIStack then move one level, and ForceReturnLobby goes
 * back to the root, all through FadeOutIn. FadeOutIn raises the texture to opaque, swaps the
 * screens while they are covered, then fades back and hides this object, while FadeIn and FadeOut
 * each run only one half of that fade.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class ScreenChanger : MonoBehaviour
{
    public enum ECurrentUIState
    {
        Lobby,
        BattleMode,
        VSMode,
        ItemMng,
        ItemEnchantMng,
        ItemEvolutionMng,
        ItemSmeltMng,
        ItemDivideMng,
        FriendMng,
        DeckMgr,
        ModeHero,
        ModeTower,
        ModeWeeklyDungeon,
        ModeGuildTower,
        ModeAntique,
        AntiqueHeroSkill,
        ModeInfiniteTower,
		HeroEnchantMgr,
		HeroCombineMgr,
		HeroTranscendMgr,
		HeroBook,
        HeroResurrect,
        HeroChangeExp,
        Shop,
        Gacha,
        Guild,
        FriendVisit,
        FriendVisitHeroView,
        FriendVisitGuild,
        Prison,
        Arena,
        SummonPage,
        HeroCommunity,
        GuildCommunity,
    }

    public struct SUIState
    {
        public ActiveDelegate Func;
        public ECurrentUIState state;
        public SUIState(ActiveDelegate InFunc, ECurrentUIState InState)
        {
            Func = InFunc;
            state = InState;
        }
    }

    /// <summary>
    /// Holds the state of the screen most recently left by a push or pop, or passed over on the way
    /// back to the root.
    /// </summary>
    public static ECurrentUIState OldUIState = ECurrentUIState.Lobby;
    public static Stack<SUIState> StackFunc = new Stack<SUIState>();
	

    ActiveDelegate ActivateDelegate = null;
    ActiveDelegate DeactivateDelegate = null;
    CompletedDelegate completedDelegate = null;


    public bool isFadeOut
    {
        get
        {
            return bIsFadeOut;
        }
    }

    /// <summary>
    /// True while the texture is still covering the screen; the fade-out-in coroutine flips it once
    /// the screens have been swapped.
    /// </summary>
    bool bIsFadeOut = false;

    float EndTime = 0.0f;
    float FadeTime = 0.0f;
	float SleepTime = 0.0f;
    
    UIPanel Panel = null;
	UITexture	uiTexture = null;

	void Start ()
	{
        Panel = gameObject.GetComponent<UIPanel>();
		// The fade texture must be a direct child named Texture. It starts opaque, so the screen
		// stays covered until a fade clears it.
		uiTexture = gameObject.transform.FindChild("Texture").GetComponent<UITexture>();
		uiTexture.alpha = 1.0f;
	}

    void Reset()
    {
        ActivateDelegate = null;
        DeactivateDelegate = null;
        completedDelegate = null;
        EndTime = 0.0f;
        FadeTime = 0.0f;
    }

    public void ClearStack()
    {
        StackFunc.Clear();
    }
	
    public void AddRootDelegate(ActiveDelegate InRoot, ECurrentUIState InState)
    {
        SUIState state = new SUIState(InRoot, InState);
        StackFunc.Push(state);
    }

    public void PopUIStack(float fFadeTime, float fSleepTime, CompletedDelegate InCompleted = null)
    {
        // The root entry is never popped: with one entry or none, the completion runs at once and
        // nothing fades.
        if (StackFunc.Count <= 1)
        {
            if (InCompleted != null)
                InCompleted();
            return;
        }

        SUIState state = StackFunc.Pop();
        OldUIState = state.state;
        ActiveDelegate func = state.Func as ActiveDelegate;
        // The popped screen is hidden and the new top screen is shown.
        FadeOutIn(StackFunc.Peek().Func, func, fFadeTime, fSleepTime, InCompleted);
    }    

    public void PushUItack(ActiveDelegate InActivate, ECurrentUIState state, float fFadeTime = 0.2f, float fSleepTime = 0.05f, CompletedDelegate InCompleted = null)
    {
        // Without a root entry nothing is pushed, and InCompleted is never called.
        if (StackFunc.Count < 1)
            return;
        SUIState Ostate = StackFunc.Peek();
        
        ActiveDelegate func = Ostate.Func as ActiveDelegate;
        OldUIState = Ostate.state;
        SUIState nexstate = new SUIState(InActivate, state);
        StackFunc.Push(nexstate);
        FadeOutIn(InActivate, func, fFadeTime, fSleepTime, InCompleted);
    }    

    public void FadeOutIn(ActiveDelegate InActivate, ActiveDelegate InDeactivate, float fFadeTime, float fSleepTime, CompletedDelegate InCompleted = null)
    {
        System.GC.Collect();

        if(!gameObject.activeSelf)
            gameObject.SetActive(true);
        
        // The object is activated before this check, so with no UIPanel it stays visible and no
        // fade or swap happens.
        if (Panel == null)
            return;

        // Stops any fade still in progress, because the new fade overwrites the fields that
        // coroutine reads. The string form matches the way the coroutine is started.
        StopCoroutine("Coroutine_FadeOutIn");

        bIsFadeOut = true;

        ActivateDelegate = InActivate;
        DeactivateDelegate = InDeactivate;
        completedDelegate = InCompleted;

        FadeTime = fFadeTime;
        SleepTime = fSleepTime;

        EndTime = RealTime.time + FadeTime;
		
		// Buttons stay disabled until the coroutine finishes.
		UIButton.DisableAll = true;

        StartCoroutine("Coroutine_FadeOutIn");
    }

    IEnumerator Coroutine_FadeOutIn()
    {
        while (true)
        {
            // Alpha is the fraction of FadeTime still left. With FadeTime 0.2, at 0.05 seconds in
            // this gives 0.75, which is inverted to 0.25 while fading out.
            uiTexture.alpha = Mathf.Clamp((EndTime - RealTime.time) / FadeTime, 0.0f, 1.0f);

            if (bIsFadeOut)
                uiTexture.alpha = 1.0f - uiTexture.alpha;
            
            // The first expiry starts a second FadeTime period and swaps the screens while they
            // are fully covered; the second expiry ends the loop.
            if (EndTime < RealTime.time)
            {
                if (bIsFadeOut == false)
                {
                    break;
                }
            
                EndTime = RealTime.time + FadeTime;
                bIsFadeOut = false;

                // The old screen is hidden before the new one is shown.
                DeactivateDelegate.Invoke(false);
                ActivateDelegate.Invoke(true);
            }

            yield return null;
        }

        // Only after both halves have run is the overlay hidden, input restored and the completion
        // called.
        gameObject.SetActive(false);

		UIButton.DisableAll = false;

        if (completedDelegate != null)
            completedDelegate();
    }






    public void FadeIn(float fFadeTime, CompletedDelegate InCompleted = null)
    {
        if (!gameObject.activeSelf)
            gameObject.SetActive(true);
        
        if (Panel == null)
            return;

        StopCoroutine("Coroutine_FadeIn");

        FadeTime = fFadeTime;

        EndTime = RealTime.time + FadeTime;

        bIsFadeOut = false;

        completedDelegate = InCompleted;

        StartCoroutine("Coroutine_FadeIn");
    }

    /// <summary>
    /// Fades the texture from opaque to clear, calls the completion before Reset clears it, then
    /// hides this object.
    /// </summary>
    IEnumerator Coroutine_FadeIn()
    {
        while (true)
        {
            uiTexture.alpha = Mathf.Clamp((EndTime - RealTime.time) / FadeTime, 0.0f, 1.0f);

            if (EndTime < RealTime.time)
            {
                uiTexture.alpha = 0.0f;
                break;
            }

            yield return null;
        }

        if (completedDelegate != null)
            completedDelegate();

        Reset();

        gameObject.SetActive(false);
    }






    public void FadeOut(float fFadeTime, CompletedDelegate InCompleted = null)
    {
        if (!gameObject.activeSelf)
            gameObject.SetActive(true);

        if (Panel == null)
            return;

        StopCoroutine("Coroutine_FadeOut");

        FadeTime = fFadeTime;

        EndTime = RealTime.time + FadeTime;

        bIsFadeOut = true;

        completedDelegate = InCompleted;

        StartCoroutine("Coroutine_FadeOut");
    }

    /// <summary>
    /// Fades the texture from clear to opaque and leaves this object active, so the screen stays
    /// covered until another fade runs.
    /// </summary>
    IEnumerator Coroutine_FadeOut()
    {
        while (true)
        {
            uiTexture.alpha = Mathf.Clamp((EndTime - RealTime.time) / FadeTime, 0.0f, 1.0f);
            uiTexture.alpha = 1.0f - uiTexture.alpha;

            if (EndTime < RealTime.time)
            {
                uiTexture.alpha = 1.0f;
                break;
            }

            yield return null;
        }

        if (completedDelegate != null)
            completedDelegate();

        Reset();
    }




    public void ForceReturnLobby(float fFadeTime, float fSleepTime, CompletedDelegate InCompleted = null)
    {
        // Only acts while the scene at build index 1 is loaded.
        if (Application.loadedLevel != 1)
            return;

        if (StackFunc.Count <= 1)
        {
            if (InCompleted != null)
                InCompleted();
            return;
        }

        // Only the top screen's delegate is called to hide it; entries popped in between get no
        // call.
        SUIState state = StackFunc.Pop();

        ActiveDelegate func = state.Func as ActiveDelegate;

        // Example: a stack of Lobby, Shop, Gacha pops Gacha and then Shop, leaves OldUIState as
        // Shop and fades from Gacha to Lobby.
        while (StackFunc.Count > 1)
        {
            state = StackFunc.Pop();
            OldUIState = state.state;
        }

        FadeOutIn(StackFunc.Peek().Func, func, fFadeTime, fSleepTime, InCompleted);
    }
}
