/*
 * Keeps a single off-screen rig that shows a hero's 3D model, with an optional effect near it and
 * an optional effect on the model's spine bone. The instance getter finds the rig in the scene, or
 * creates it from a Resources prefab and initializes it. SetModel swaps the model only when the
 * resource index or second-transcend flag changes, but resets the rotation and effect on every
 * call. Press and release input is passed on to the HeroViewModel child.
 */
using UnityEngine;

public class Hero3DViewer : MonoBehaviour
{
	protected static Hero3DViewer	s_Instance;

	HeroViewModel heroViewModel;
	Vector3 Model_InitRot;

	int			CurrentResIndex;
	bool		bCurrent2ndTranscend;

	GameObject	HeroEffect;
	GameObject	AttachedEffect;
	GameObject	EffectParent;

	GameObject	ActiveModel;

	public static Hero3DViewer instance
	{
		get
		{
			if( s_Instance == null )
			{
				// An instance found in the scene is returned without this getter calling Init on
				// it.
				s_Instance = FindObjectOfType( typeof( Hero3DViewer ) ) as Hero3DViewer;
			}
			
			if (s_Instance == null)
			{
				// Loads Prefabs/UI/HeroViewCamera, which must have a Hero3DViewer component and
				// the children that Init looks up.
				GameObject obj = Instantiate( Resources.Load( "Prefabs/UI/HeroViewCamera" ), Vector3.zero, Quaternion.identity ) as GameObject;
				s_Instance = obj.GetComponent( typeof( Hero3DViewer ) ) as Hero3DViewer;
				s_Instance.Init();
			}
			
			return s_Instance;
		}
	}

	public void OnDestroy()
	{
		s_Instance = null;
	}

	protected virtual void Awake()
	{
		if( s_Instance == null )
		{
			s_Instance = gameObject.GetComponent< Hero3DViewer >();
		}
		else if( s_Instance != this )
		{
			// Destroy(this) removes only the extra component, so a second copy's GameObject stays
			// in the scene.
			Destroy( this );
		}
	}

	public void Init()
	{
		// Keeps the main camera's local y, and moves x to -1000 and z to 0 so the rig sits away
		// from the normal view.
		Vector3 temp = Camera.main.transform.localPosition;
		temp.x = -1000f;
		temp.z = 0f;
		transform.localPosition = temp;

		transform.LookAt(Camera.main.transform, Vector3.up);

		EffectParent = transform.FindChild("EffectParent").gameObject;

		heroViewModel = gameObject.GetComponentInChildren<HeroViewModel>();
		// The model's starting rotation is saved so SetModel can undo rotation applied through
		// Pressed and Released.
		Model_InitRot = heroViewModel.transform.localEulerAngles;

		ActiveModel = null;
	}

	public void SetModel( int iIndex, int EffResID = 0, bool b2ndTranscend = false )
	{
		// The old effect is unparented and deactivated rather than destroyed.
		if( HeroEffect != null )
		{
			HeroEffect.transform.parent = null;
			HeroEffect.SetActive( false );
			HeroEffect = null;
		}

		if( EffResID > 0 )
		{
			HeroEffect = Singleton< UIEffectManager >.instance.GetEffect( EffResID, false, true );

			if( HeroEffect != null )
			{
				HeroEffect.transform.parent = EffectParent.transform;
				HeroEffect.transform.localPosition = Vector3.zero;
				HeroEffect.SetActive( true );
			}
		}

		heroViewModel.gameObject.transform.localEulerAngles = Model_InitRot;

		// Nothing past this point runs when the same model is requested again, so the current
		// model and its bone effect stay.
		if( CurrentResIndex == iIndex && bCurrent2ndTranscend == b2ndTranscend )
		{
			return;
		}
		
		CurrentResIndex = iIndex;
		bCurrent2ndTranscend = b2ndTranscend;
		
		DettachBoneEffect();
		heroViewModel.Reset();

		ActiveModel = null;

		// Variant 1 is requested for second transcend and 0 otherwise. A null result leaves
		// ActiveModel null, so AttachBoneEffect does nothing.
		GameObject model = ResouceManager.instance.Create3DModel( CurrentResIndex, b2ndTranscend ? 1 : 0 );
		
		if( model == null )
		{
			return;
		}
		
		model.transform.parent			= heroViewModel.gameObject.transform;
		model.transform.localPosition	= Vector3.zero;
		model.transform.localRotation	= Quaternion.identity;

		ActiveModel = model;
	}

	public void AttachBoneEffect( int EffResID )
	{
		if( ActiveModel != null )
		{
			DettachBoneEffect();

			// With EffResID of 0 or less, the detach above leaves AttachedEffect null and nothing
			// is attached.
			if( EffResID > 0 )
			{
				AttachedEffect = Singleton< UIEffectManager >.instance.GetEffect( EffResID, false, true );
			}
			
			if( AttachedEffect != null )
			{
				Transform BIP = ActiveModel.transform.FindChild("Bip001/Bip001 Pelvis/Bip001 Spine");
				
				if( BIP != null )
				{
					AttachedEffect.transform.parent			= BIP.transform;
					// The bone's own local pose is reused as the effect's offset under that bone.
					// If the bone path is missing, the effect is kept but never parented or
					// activated.
					AttachedEffect.transform.localPosition	= BIP.transform.localPosition;
					AttachedEffect.transform.localRotation	= BIP.transform.localRotation;
					AttachedEffect.SetActive( true );
				}
			}
		}
	}

	public void DettachBoneEffect()
	{
		if( AttachedEffect != null )
		{
			AttachedEffect.transform.parent = null;
			AttachedEffect.SetActive( false );
			AttachedEffect = null;
		}
	}

	public GameObject GetModel()
	{
		return ActiveModel;
	}

	public void Pressed()
	{
		heroViewModel.Pressed();
	}

	public void Released()
	{
		heroViewModel.Released();
	}

	public void ResetHeroView()
	{
		// Setting the index to 0 makes the next SetModel with any nonzero index rebuild the model.
		// ActiveModel itself is left as it is.
		CurrentResIndex = 0;
		heroViewModel.Reset();
	}
}
