/*
 * Builds the text for a Facebook sharing prompt from a request type and numeric arguments, and
 * shows it in a popup. Later it passes that same label text, plus an icon image address, to
 * FacebookHandler. OpenWindow picks a localized template for each type and fills it with either a
 * stage number or a "★grade name" string built from creature or item resources, and it records the
 * creature's icon name. DoImpressing turns that icon name into the image address. Both methods
 * borrow the shared builders in Utility.Game and empty them after use.
 */
using System;
using UnityEngine;

//-------------------------------------------------------------------------------
public class PopupMessageBox_FBRequest : Singleton_PrefabUI<PopupMessageBox_FBRequest>
{
	public enum EFBRequestType
	{
		StoryMode,
		InfiniteTower,
		HeroEvolve,
		ItemEvolve,
		HeroGet,
		HeroSummon,
		ItemGet,
		Transcend,
		HeroGetAll,
		ItemGetAll,
	}
	#region ____________ MB Event ____________	
	/// <summary>
	/// Creature icon name from the last OpenWindow call; item and stage requests leave it empty, so
	/// DoImpressing falls back to the default image.
	/// </summary>
	private string iconName;
	private EFBRequestType RequestType;
	private UILabel LbDesc;

	public override void Init()
	{
		LbDesc = transform.FindChild("Anchor_Center/Panel/Foreground/Label_Desc").GetComponent<UILabel>();
		gameObject.SetActive( false );
	}
	/// <summary>
	/// args[0] is a stage number for StoryMode and InfiniteTower and a resource id for every other
	/// type; HeroGetAll and ItemGetAll also read args[1] as a second format value, so callers must
	/// pass two arguments for those types.
	/// </summary>
	public void OpenWindow( EFBRequestType InRequestType, params int[] args)
	{
		// Without a Facebook login the popup is closed instead of shown, and no text is built.
		if(FB.IsLoggedIn == false)
		{
			CloseWindow( true );
			return;
		}
		
		base.OpenWindow(null);

		RequestType = InRequestType;
		// Reset so an icon from an earlier hero request cannot carry over into an item or stage
		// request, which never set it.
		iconName = String.Empty;
		// The shared builder may still hold text from other callers, so it is emptied before any
		// template is appended.
		Utility.Game.stringBuilder.Length = 0;

		switch( RequestType)
		{
		case EFBRequestType.StoryMode:			
			Utility.Game.stringBuilder.AppendFormat(Localization.Get("FbReqStory"), args[0]);
			break;
		case EFBRequestType.InfiniteTower:
			Utility.Game.stringBuilder.AppendFormat(Localization.Get("FbReqInfinite"), args[0]);
			break;
		case EFBRequestType.HeroEvolve:
			ResCreature creature = ResouceManager.instance.GetRes(args[0]);
			// If the resource id is unknown, nothing is appended and the label ends up empty.
			if(creature != null)
			{
				iconName = creature.IconName;				
				Utility.Game.stringBuilder2.Length = 0;
				// For a grade 5 creature named X this builds "★5 X", which then becomes the
				// template's first argument.
				Utility.Game.stringBuilder2.AppendFormat("★{0} {1}", creature.Grade, creature.GetHeroName(0f));
				Utility.Game.stringBuilder.AppendFormat(Localization.Get("FbReqHeroEvolve"), Utility.Game.stringBuilder2.ToString() );
				Utility.Game.stringBuilder2.Length = 0;
			}
			break;
		case EFBRequestType.ItemEvolve:
			ItemRes itemevolve = ResouceManager.instance.GetResItem(args[0]);
			if(itemevolve != null)
			{
				Utility.Game.stringBuilder2.Length = 0;
				Utility.Game.stringBuilder2.AppendFormat("★{0} {1}", itemevolve.ItemGrade, itemevolve.ItemName);
				Utility.Game.stringBuilder.AppendFormat(Localization.Get("FbReqItemEvolve"), Utility.Game.stringBuilder2.ToString() );
				Utility.Game.stringBuilder2.Length = 0;
			}
			break;
		case EFBRequestType.HeroGet:
			ResCreature creature1 = ResouceManager.instance.GetRes(args[0]);
			if(creature1 != null)
			{
				iconName = creature1.IconName;
				Utility.Game.stringBuilder2.Length = 0;
				Utility.Game.stringBuilder2.AppendFormat("★{0} {1}", creature1.Grade, creature1.GetHeroName(0f) );
				Utility.Game.stringBuilder.AppendFormat(Localization.Get("FbReqHeroGet"), Utility.Game.stringBuilder2.ToString() );
				Utility.Game.stringBuilder2.Length = 0;
			}
			break;

		case EFBRequestType.HeroSummon:
			ResCreature creature2 = ResouceManager.instance.GetRes(args[0]);
			if(creature2 != null)
			{
				iconName = creature2.IconName;
				Utility.Game.stringBuilder2.Length = 0;
				Utility.Game.stringBuilder2.AppendFormat("★{0} {1}", creature2.Grade, creature2.GetHeroName(0f) );
				Utility.Game.stringBuilder.AppendFormat(Localization.Get("FbReqHeroSummon"), Utility.Game.stringBuilder2.ToString() );
				Utility.Game.stringBuilder2.Length = 0;
			}
			break;

		case EFBRequestType.ItemGet:
			ItemRes item = ResouceManager.instance.GetResItem(args[0]);
			if(item != null)
			{
				Utility.Game.stringBuilder2.Length = 0;
				Utility.Game.stringBuilder2.AppendFormat("★{0} {1}", item.ItemGrade, item.ItemName);
				Utility.Game.stringBuilder.AppendFormat(Localization.Get("FbReqItemGet"), Utility.Game.stringBuilder2.ToString() );
				Utility.Game.stringBuilder2.Length = 0;
			}
			break;

		case EFBRequestType.Transcend:
			ResCreature creature3 = ResouceManager.instance.GetRes(args[0]);
			if(creature3 != null)
			{
				iconName = creature3.IconName;
				Utility.Game.stringBuilder2.Length = 0;
				Utility.Game.stringBuilder2.AppendFormat("★{0} {1}", creature3.Grade, creature3.GetHeroName(0f) );
				Utility.Game.stringBuilder.AppendFormat(Localization.Get("FbReqHeroTran"), Utility.Game.stringBuilder2.ToString() );
				Utility.Game.stringBuilder2.Length = 0;
			}
			break;

		case EFBRequestType.HeroGetAll:
			ResCreature creature4 = ResouceManager.instance.GetRes(args[0]);
			if(creature4 != null)
			{
				iconName = creature4.IconName;
				Utility.Game.stringBuilder2.Length = 0;
				Utility.Game.stringBuilder2.AppendFormat("★{0} {1}", creature4.Grade, creature4.GetHeroName(0f) );
				// The second template argument is args[1] passed through unchanged; with args
				// {101, 3} the template receives the "★grade name" string for resource 101 and the
				// number 3.
				Utility.Game.stringBuilder.AppendFormat(Localization.Get("FbReqHeroAllGet"), Utility.Game.stringBuilder2.ToString(), args[1] );
				Utility.Game.stringBuilder2.Length = 0;
			}
			break;

		case EFBRequestType.ItemGetAll:
			ItemRes item1 = ResouceManager.instance.GetResItem(args[0]);
			if(item1 != null)
			{
				Utility.Game.stringBuilder2.Length = 0;
				Utility.Game.stringBuilder2.AppendFormat("★{0} {1}", item1.ItemGrade, item1.ItemName);
				Utility.Game.stringBuilder.AppendFormat(Localization.Get("FbReqItemAllGet"), Utility.Game.stringBuilder2.ToString(), args[1] );
				Utility.Game.stringBuilder2.Length = 0;
			}
			break;
		}

		// This label text is also what DoImpressing shares later, so it must be set before that
		// call.
		LbDesc.text = Utility.Game.stringBuilder.ToString();
		Utility.Game.stringBuilder.Length = 0;
	}
	public override void CloseWindow( bool bConfirm = true )
	{
		base.CloseWindow( bConfirm );
	}

	/// <summary>
	/// Builds the image address from the localized web path prefix and the stored icon name, then
	/// hands the label text and that address to FacebookHandler. It relies on OpenWindow having run
	/// first to fill LbDesc and iconName.
	/// </summary>
	public void DoImpressing()
	{
		Utility.Game.stringBuilder.Length = 0;
		Utility.Game.stringBuilder.Append( Localization.Get( "GameIconWebPath" ) );
		if(string.IsNullOrEmpty(iconName))
		{
			// 기본 이미지.
			Utility.Game.stringBuilder.Append("ICON_128.png");
		}
		else
		{
			// Only the segment after the first '/' is used: "Icons/Hero01" gives the prefix plus
			// "Hero01.png". A name with no '/' appends just ".png" to the prefix.
			string[] iconfulPath = iconName.Split(new char[] {'/'});
			if(iconfulPath.Length > 1)
			{
				Utility.Game.stringBuilder.Append( iconfulPath[1] );
			}
			Utility.Game.stringBuilder.Append(".png");
		}
		string imageURL = Utility.Game.stringBuilder.ToString();
		Utility.Game.stringBuilder.Length = 0;
		Singleton<FacebookHandler>.instance.DoImpressing(LbDesc.text, imageURL);
		
	}
	#endregion
}
