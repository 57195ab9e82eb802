/*
 * Shows one formation slot: a hero card that SetHeroInfo fills or hides, a selection highlight and
 * an optional animated arrow.
 */
using UnityEngine;

public class FormationButton : MonoBehaviour {
	
    public int SlotIndex;

    private GameObject go_Arrow;
    private GameObject go_HeroInfo;
    private GameObject go_SelectedSprite;

    private UIPlaySound PlaySound;

    HeroItemElement hInfoElement = new HeroItemElement();

    void Awake()
    {
        PlaySound = this.transform.GetComponent<UIPlaySound>();
        // The arrow is optional and looked up with a null check, while HeroInfo and its selection
        // sprite are looked up without one.
        Transform t = this.gameObject.transform.FindChild("Arrow");
        if (t != null)
        {
            go_Arrow = t.gameObject;
        } 
        
        {
            go_HeroInfo = this.gameObject.transform.FindChild("HeroInfo").gameObject;
            go_SelectedSprite = this.gameObject.transform.FindChild("HeroInfo/SP_HeroItemSelect").gameObject;
            go_SelectedSprite.SetActive(false);
            hInfoElement.Init(go_HeroInfo);
            // The slot starts empty, with its hero card hidden.
            SetHeroInfo(null);
        }
    }
    public void SetHeroInfo(HeroInfo hInfo)
    {
        if (hInfo != null)
        {
            if (go_HeroInfo.activeSelf == false)
            {
                go_HeroInfo.SetActive(true);
            }
            hInfoElement.SetHeroInfo(hInfo);
        }
        else
        {
            if (go_HeroInfo.activeSelf == true)
            {
                go_HeroInfo.SetActive(false);
            }
        }
    }

    public void SetEnchantValue(int Enchant)
    {
        hInfoElement.SetEnchant(Enchant);
    }

    public void SetActiveSelect(bool b)
    {
        if (go_SelectedSprite.activeSelf == b)
        {
            return;
        }

        go_SelectedSprite.SetActive(b);
    }

    public void SetActiveArrow(bool b)
    {
        if (go_Arrow.activeSelf == b)
        {
            return;
        }

        // The click sound is enabled only while the arrow shows, and showing the arrow restarts
        // its tween from the beginning.
        go_Arrow.SetActive(b);
        PlaySound.enabled = b;

        if (b)
        {
            TweenPosition tp = go_Arrow.GetComponent<TweenPosition>();
            tp.ResetToBeginning();
            tp.enabled = true;
            tp.Play();
        }
    }
	
	
	void Start () 
	{
        // Hides the arrow only when one was found, because SetActiveArrow uses go_Arrow directly.
        if (go_Arrow != null)
        {
            SetActiveArrow(false);
        }

	}
	

	void Update () 
	{
	}
}
