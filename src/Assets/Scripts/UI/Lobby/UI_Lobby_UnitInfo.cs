/*
 * Shows a unit's level, enchant, name, class mark and grade sprite. Awake caches the child
 * widgets, and SetUnitInfo fills them, looking up the creature resource by ResID only to get its
 * class.
 */
using UnityEngine;

public class UILobby_UnitInfo : MonoBehaviour
{
    private UILabel Label_Enchant;
    private UILabel Label_Level;
    private UILabel Label_Name;

    private UISprite SpClassMark;
    private UISprite GradeStar;

    void Awake()
    {
        Label_Enchant   = transform.FindChild("Label_Enchant").GetComponent<UILabel>();
        Label_Level     = transform.FindChild("Label_Level").GetComponent<UILabel>();
        Label_Name      = transform.FindChild("Label_Name").GetComponent<UILabel>();
        GradeStar       = transform.FindChild("Star").GetComponent<UISprite>();
        SpClassMark = transform.FindChild("SpClassMark").GetComponent<UISprite>();
    }

    public void SetUnitInfo( int Level, int Enchant, string Name, int Grade, int ResID, bool bTranscend )
    {
        ResCreature res = ResouceManager.instance.GetRes(ResID);

        // Level 12 and enchant 3 show as LV12 and +3; bTranscend is used only when choosing the
        // grade sprite.
        Label_Level.text    = string.Format("LV{0}", Level );
        Label_Enchant.text  = "+" + Enchant.ToString();
        Label_Name.text     = Name;
        SpClassMark.spriteName = Utility.Game.GetClassIconName(res.Class);
        GradeStar.spriteName = Utility.Game.GetSpNameByGradeInLobby(Grade, bTranscend);
    }
}
