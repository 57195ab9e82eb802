/*
 * Base class for one tutorial step, holding the UI references shared by every step as static
 * fields. Active turns on the step's own objects and shows the next queued NPC message with its
 * icon and name. It also fills and sizes the tooltip, optionally freezes time and shows the
 * indicator. DeActive turns the objects off and restores the time scale, and Tick is an empty
 * per-frame hook that subclasses override.
 */
using UnityEngine;
using System.Collections.Generic;

public class TutorialStep
{
    static public UISprite SpLeftIcon;
    static public UISprite SpRightIcon;
    static public UILabel Label_Guide;
    static public UILabel LbNPCName;
    static public GameObject BtMove;
    static public GameObject GuideConfirm;
    static public GameController GC;
    static public PlayerController PC;
    static public UISprite Tooltip_Background;
    static public UILabel Tooltip_Text;

    public GameObject Indicator_Root;
    
    public int StepNum;
    /// <summary>
    /// Enabled by Active and disabled by DeActive, in list order.
    /// </summary>
    public List<GameObject> ActiveGameObject = new List<GameObject>();
    /// <summary>
    /// Each Active call takes only one message, so a step activated again shows the next one.
    /// </summary>
    public Queue<SNPCMessage> NpcMessages = new Queue<SNPCMessage>();
    public string LocalizeText_Tooltip;
    public bool NeedStopTime;
    /// <summary>
    /// Restored by DeActive only when NeedStopTime is set.
    /// </summary>
    public float NeedTimeScale = 1.0f;    

    public TutorialStep(int InStepNum)
    {
        StepNum = InStepNum;
    }

    public void MakeNpcMessage(int ResIndex, bool bLeft, string LocalizeText, bool bShowMove = false, string Argument = "", string Argument2 = "")
    {
        SNPCMessage NpcMsg;
        NpcMsg = new SNPCMessage();
        NpcMsg.NPC_ResIndex = ResIndex;
        NpcMsg.IconSide = (bLeft) ? SNPCMessage.EIconSide.LEFT : SNPCMessage.EIconSide.RIGHT;
        NpcMsg.LocalizeText = LocalizeText;
        NpcMsg.Argument = Argument;
        NpcMsg.Argument2 = Argument2;
        NpcMsg.bShowMoveButton = bShowMove;
        NpcMessages.Enqueue(NpcMsg);
    }

    public virtual void Active()
    {
        for (int i = 0; i < ActiveGameObject.Count; ++i)
        {
            if (ActiveGameObject[i].activeSelf == false)
            {
                ActiveGameObject[i].SetActive(true);
            }
        }


        if (NpcMessages.Count > 0)
        {
            SNPCMessage NpcMsg = NpcMessages.Dequeue();

            // The confirm control is shown opposite to the move button: a message with the move
            // button hides the confirm control, and one without it shows the confirm control.
            if (GuideConfirm != null && GuideConfirm.activeSelf == NpcMsg.bShowMoveButton)
            {
                GuideConfirm.SetActive(!NpcMsg.bShowMoveButton);
            }

            if (BtMove != null && BtMove.gameObject.activeSelf != NpcMsg.bShowMoveButton)
            {
                BtMove.gameObject.SetActive(NpcMsg.bShowMoveButton);
            }

            // Argument2 is used only when Argument is non-empty, and is then passed as the second
            // format argument.
            if (string.IsNullOrEmpty(NpcMsg.Argument) == false)
            {
                if (string.IsNullOrEmpty(NpcMsg.Argument2) == false)
                {
                    Label_Guide.text = string.Format(Localization.Get(NpcMsg.LocalizeText), NpcMsg.Argument, NpcMsg.Argument2);
                }
                else
                {
                    Label_Guide.text = string.Format(Localization.Get(NpcMsg.LocalizeText), NpcMsg.Argument);
                }
            }
            else
            {
                Label_Guide.text = Localization.Get(NpcMsg.LocalizeText);
            }

            string SpriteName = string.Empty;
            string NPCName = string.Empty;

            // This index uses a fixed sprite and a localized name instead of a resource lookup.
            if (NpcMsg.NPC_ResIndex == 99999)  // Valkyrie
            {
                SpriteName = "UnitIcons01/Icon_Valkyrie";
                NPCName = Localization.Get("MainNPCName");
            } 
            else 
            {
                ResCreature npc = ResouceManager.instance.GetRes(NpcMsg.NPC_ResIndex);
                // When the resource is missing, the name label and icon sprite are set to empty
                // strings.
                if (npc != null)
                {
                    SpriteName = npc.IconName;
                    NPCName = npc.Name;
                }
            }

            LbNPCName.text = NPCName;

            // Only one icon side is visible at a time; the other side is hidden before the sprite
            // is set.
            if (NpcMsg.IconSide == SNPCMessage.EIconSide.LEFT)
            {
                if (SpRightIcon.gameObject.activeSelf)
                {
                    SpRightIcon.gameObject.SetActive(false);
                }

                if (!SpLeftIcon.gameObject.activeSelf)
                {
                    SpLeftIcon.gameObject.SetActive(true);
                }

                SpLeftIcon.spriteName = SpriteName;
            }
            else
            {
                if (SpLeftIcon.gameObject.activeSelf)
                {
                    SpLeftIcon.gameObject.SetActive(false);
                }

                if (!SpRightIcon.gameObject.activeSelf)
                {
                    SpRightIcon.gameObject.SetActive(true);
                }

                SpRightIcon.spriteName = SpriteName;
            }
        }

        // Only null skips the tooltip; an empty key is still passed to Localization.
        if (LocalizeText_Tooltip != null)
        {
            Tooltip_Text.text = Localization.Get(LocalizeText_Tooltip);

            FitBackground_Tooltip();
        }

        if (NeedStopTime)
        {
            Time.timeScale = 0.0f;
        }

        ShowIndicator(true);
    }

    protected void FitBackground_Tooltip()
    {
        if (Tooltip_Background == null)
            return;

        // Adds 40 units of padding around the scaled label. For example, a 200x50 label at scale
        // 1.5 gives a 340x115 background.
        float Height = Tooltip_Text.height;
        float Width = Tooltip_Text.width;

        Height *= Tooltip_Text.gameObject.transform.localScale.y;
        Width  *= Tooltip_Text.gameObject.transform.localScale.x;

        Height += 40f;
        Width  += 40f;

        Tooltip_Background.height = (int)Height;
        Tooltip_Background.width  = (int)Width;
    }

    public virtual void ShowIndicator(bool bShow)
    {
        if (Indicator_Root == null)
            return;

        // Calls SetActive only when the state would change.
        if (Indicator_Root.activeSelf != bShow)
        {
            Indicator_Root.SetActive(bShow);
        }
    }

    public virtual void DeActive()
    {
        for (int i = 0; i < ActiveGameObject.Count; ++i)
        {
            if (ActiveGameObject[i].activeSelf == true)
            {
                ActiveGameObject[i].SetActive(false);
            }
        }

        if (NeedStopTime)
        {
            Time.timeScale = NeedTimeScale;
        }
    }

    public virtual void Tick()
    {

    }

    /// <summary>
    /// One queued NPC line: which creature's icon and name, which side it is shown on, the text key
    /// with up to two format arguments, and whether the move button appears.
    /// </summary>
    public struct SNPCMessage
    {
        public enum EIconSide
        {
            LEFT,
            RIGHT,
        }

        public EIconSide IconSide;
        public int NPC_ResIndex;
        public string LocalizeText;

        public string Argument;
        public string Argument2;

        public bool bShowMoveButton;
    }
}
