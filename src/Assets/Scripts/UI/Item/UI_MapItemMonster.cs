/*
 * Shows one creature icon; InitUI caches the sprite and must run before SetData, which activates
 * the object and stores the resource and level for the click popup.
 */
using UnityEngine;

public class UIMapItemMonster : MonoBehaviour {
    UISprite Monster;
    ResCreature ResMonster;

	int Level;

    public void InitUI()
    {
        Monster = gameObject.GetComponent<UISprite>();
    }

    public void SetData(ResCreature res, int InLevel)
    {
        if (gameObject.activeSelf == false)
        {
            gameObject.SetActive(true);
        }

		Level = InLevel;
        ResMonster = res;
        Monster.spriteName = res.IconName;
    }

    public void OffData()
    {
        if (gameObject.activeSelf == true)
        {
            gameObject.SetActive(false);
        }
        ResMonster = null;
    }

    void OnClick()
    {
        // ResMonster is null after OffData, so a hidden or cleared entry opens no popup.
        if (ResMonster == null)
        {
            return;
        }
        
        Singleton_PrefabUI<PopupUI_SimpleMonsterInfoView>.instance.OpenWindow(ResMonster, Level);
    }
}
