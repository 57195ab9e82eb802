/*
 * Shows one summon-stone reward entry: a coloured stone sprite and a localized name with an
 * amount, both chosen by boss type. Awake looks up the child widgets, and the amount label among
 * them is optional. SetData writes the amount into that label when it exists, or appends the
 * amount to the name otherwise. Text is built in the shared Utility.Game.stringBuilder, which is
 * emptied before and after use.
 */
using UnityEngine;

public class UISummonStoneItem : MonoBehaviour {

	private UISprite SpStoneType;
	private UILabel LbReward;
	private UILabel LbAmount;

	void Awake()
	{
        SpStoneType = this.transform.FindChild("SP_RewadIcon").GetComponent<UISprite>();
        LbReward = this.transform.FindChild("Label").GetComponent<UILabel>();
        // LbAmount stays null when no child of that name exists, and SetData picks its layout on
        // that.
        Transform AmountT = transform.FindChild("LB_Ambount");
        if (AmountT != null)
        {
            LbAmount = AmountT.GetComponent<UILabel>();
        }
	}

	public void SetData(ResWeeklyDungeonInfo.EBossType type, int InAmount)
	{
		// Activated up front so a reused entry reappears; the default case hides it again.
		gameObject.SetActive(true);		

        // The builder is shared with other code, so it is emptied here and again at the end, and
        // later users start clean.
        Utility.Game.stringBuilder.Length = 0;

		switch(type)
		{
            case ResWeeklyDungeonInfo.EBossType.Defence:
				{
					SpStoneType.spriteName = "summons_stone_yellow";
                    // With a separate amount label, an amount of 3 puts the name in LbReward and
                    // "X3" in LbAmount. Without one, LbReward gets the name followed by " X3" in a
                    // single string.
                    if(LbAmount != null)
                    {
                        LbReward.text = Localization.Get("SummonStone_Defence");
                        Utility.Game.stringBuilder.AppendFormat("X{0}", InAmount);
                        LbAmount.text = Utility.Game.stringBuilder.ToString();
                    }
                    else
                    {
                        Utility.Game.stringBuilder.Append(Localization.Get("SummonStone_Defence"));
                        Utility.Game.stringBuilder.AppendFormat(" X{0}", InAmount);
                        LbReward.text = Utility.Game.stringBuilder.ToString();
                    }					
				}			
			break;

            // Same layout as Defence, using the blue stone and the range key.
            case ResWeeklyDungeonInfo.EBossType.Ranged:
				{
					SpStoneType.spriteName = "summons_stone_blue";
                    if(LbAmount != null)
                    {
                        LbReward.text = Localization.Get("SummonStone_Range");
                        Utility.Game.stringBuilder.AppendFormat("X{0}", InAmount);
                        LbAmount.text = Utility.Game.stringBuilder.ToString();
                    }
                    else
                    {                        
                        Utility.Game.stringBuilder.Append(Localization.Get("SummonStone_Range"));
                        Utility.Game.stringBuilder.AppendFormat(" X{0}", InAmount);
                        LbReward.text = Utility.Game.stringBuilder.ToString();
                    }
				}			
			break;

            // Same layout as Defence, using the red stone and the melee key.
            case ResWeeklyDungeonInfo.EBossType.Melee:
				{
					SpStoneType.spriteName = "summons_stone_red";
                    if(LbAmount != null)
                    {
                        LbReward.text = Localization.Get("SummonStone_Melee");
                        Utility.Game.stringBuilder.AppendFormat("X{0}", InAmount);
                        LbAmount.text = Utility.Game.stringBuilder.ToString();
                    }
                    else
                    {                        
                        Utility.Game.stringBuilder.Append(Localization.Get("SummonStone_Melee"));
                        Utility.Game.stringBuilder.AppendFormat(" X{0}", InAmount);
                        LbReward.text = Utility.Game.stringBuilder.ToString();
                    }
				}			
			break;

            // Same layout as Defence, using the green stone and the heal key.
            case ResWeeklyDungeonInfo.EBossType.Heal:
				{
					SpStoneType.spriteName = "summons_stone_green";
                    if(LbAmount != null)
                    {
                        LbReward.text = Localization.Get("SummonStone_Heal");
                        Utility.Game.stringBuilder.AppendFormat("X{0}", InAmount);
                        LbAmount.text = Utility.Game.stringBuilder.ToString();
                    }
                    else
                    {
                        Utility.Game.stringBuilder.Append(Localization.Get("SummonStone_Heal"));
                        Utility.Game.stringBuilder.AppendFormat(" X{0}", InAmount);
                        LbReward.text = Utility.Game.stringBuilder.ToString();
                    }                     
				}			
			break;

		// Any boss type not listed above hides the entry and leaves its labels unchanged.
		default:
			gameObject.SetActive(false);						
			break;
		}

        Utility.Game.stringBuilder.Length = 0;
	}
}
