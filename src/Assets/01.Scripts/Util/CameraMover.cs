/*
 * Moves the camera between preset poses in cameraTransforms. Setting NextIndex different from
 * CurrentIndex starts a transition in FixedUpdate, where fElapsedTime*speed is the 0-to-1
 * progress. Rotation is slerped, and position is either lerped or, if a BezierCurveInfo has
 * TransformIndex equal to CurrentIndex, run through a cubic Bezier with its two control points. In
 * normal mode, once progress passes 1 the camera snaps to the target pose and CurrentIndex takes
 * NextIndex. In Antique battle mode it never snaps; it follows Target at the last offset instead.
 */
using UnityEngine;
using System.Collections.Generic;
using Utility;

public class CameraMover : MonoBehaviour
{
	[System.Serializable]
	public class CameraTransform
	{
		public Vector3 vPos;
		public Quaternion qRot;
	}


	[System.Serializable]
	public class BezierCurveInfo
	{
		public int		TransformIndex;
		/// <summary>
		/// These are the two control points between the current pose and the next pose.
		/// </summary>
		public Vector3[] vPositions = new Vector3[2];
	}

	public CameraTransform[] cameraTransforms = new CameraTransform[5];
	
	public int BezierIndex = 0;
	public List<BezierCurveInfo> BezierCurves = new List<BezierCurveInfo>();

	public int			CurrentIndex = 0;
	public int			NextIndex = 0;
	public float		fElapsedTime = 0.0f;
	public float		speed = 1.0f;
	private float		distance = 0.0f;

	private Transform Target;
	private bool		bOff = false;

	public bool bAttachTargetCamera = true;
	Vector3 FarPos = Vector3.zero;
	private bool	bInit = false;

	void Start () 
	{
		// For Android Resume App from background
		if( bInit ) return;
		InitCamera();
	}

	public void InitCamera()
	{
		distance = 85.0f;
		NextIndex = 0;
		CurrentIndex = 0;
		fElapsedTime = 0.0f;
		// At 0.15, one transition finishes once about 6.7 s of fixed time has passed, since 1 /
		// 0.15 ≈ 6.67.
		speed = 0.15f;

		transform.rotation = cameraTransforms[CurrentIndex].qRot;
		transform.position = cameraTransforms[CurrentIndex].vPos;

		bInit = true;
	}

	public void SetCameraTarget( Transform tr, Vector3 MoveNextPosition )
	{
		Target = tr;
		// The camera is placed at MoveNextPosition with the rotation of pose 1, then moved
		// distance (85) units back along its local z axis. That spot, looking at MoveNextPosition,
		// is stored as pose CurrentIndex+1, which must lie inside the array. The camera then
		// returns to its current pose.
		transform.rotation = cameraTransforms[1].qRot;
		transform.position = MoveNextPosition;
		transform.Translate( 0.0f, 0.0f, -distance );
		cameraTransforms[CurrentIndex+1].qRot = Quaternion.LookRotation(MoveNextPosition-transform.position);
		cameraTransforms[CurrentIndex+1].vPos = transform.position;
		transform.rotation = cameraTransforms[CurrentIndex].qRot;
		transform.position = cameraTransforms[CurrentIndex].vPos;
	}

	public bool IsReachedTarget( int iTargetIndex )
	{
		if ( CurrentIndex == iTargetIndex )
			return true;

		return false;
	}

	void FixedUpdate ()
	{
		if( SceneController.Mode == SceneController.EBattleMode.Antique )
			UpdateModeAntique();
		else
			UpdateNormal();
	}

	void UpdateNormal()
	{
		if( CurrentIndex == NextIndex )
			return;
		
		fElapsedTime += Time.fixedDeltaTime;

		if( fElapsedTime*speed > 1.0f )
		{
			fElapsedTime = 0.0f;
			CurrentIndex = NextIndex;

			// discrepancy 회피
			gameObject.transform.rotation = cameraTransforms[CurrentIndex].qRot;
			gameObject.transform.position = cameraTransforms[CurrentIndex].vPos;
		}
		else
		{
			gameObject.transform.rotation = Quaternion.Slerp( cameraTransforms[CurrentIndex].qRot, cameraTransforms[NextIndex].qRot, fElapsedTime*speed );

			BezierCurveInfo Info = GetBezierInfo(CurrentIndex);
			if( Info == null )
			{
				gameObject.transform.position = Vector3.Lerp( cameraTransforms[CurrentIndex].vPos, cameraTransforms[NextIndex].vPos, fElapsedTime*speed );
			}
			else
			{
				gameObject.transform.position = Math.Bezier3( cameraTransforms[CurrentIndex].vPos, 
				                                             Info.vPositions[0], 
				                                             Info.vPositions[1], 
				                                             cameraTransforms[NextIndex].vPos, 
				                                             fElapsedTime*speed );
			}
		}
	}

	void UpdateModeAntique()
	{
		if( Target == null )
			return;

		// Once a transition has started, bOff keeps this running even though CurrentIndex is never
		// advanced in this mode.
		if( bOff == false && CurrentIndex == NextIndex )
			return;

		bOff = true;

		// After arrival, the camera either keeps the stored offset from Target or, when detached,
		// records its current offset so that reattaching resumes from there.
		if( fElapsedTime*speed > 1.0f )
		{
			if( bAttachTargetCamera == true )
				transform.position = Target.position + FarPos;
			else
				FarPos = transform.position - Target.position;
			return;
		}

		fElapsedTime += Time.fixedDeltaTime;
		transform.rotation = Quaternion.Slerp( cameraTransforms[CurrentIndex].qRot, cameraTransforms[NextIndex].qRot, fElapsedTime*speed );
		transform.position = Vector3.Lerp(cameraTransforms[CurrentIndex].vPos, cameraTransforms[NextIndex].vPos, fElapsedTime*speed );
		// The offset is refreshed every step, so following starts from the last interpolated
		// position.
		FarPos = transform.position - Target.position;

	}

	public BezierCurveInfo GetBezierInfo(int iIndex)
	{
		for( int i = 0; i < BezierCurves.Count; ++i )
		{
			if( BezierCurves[i].TransformIndex == iIndex )
				return BezierCurves[i];
		}
		return null;
	}

	/// <summary>
	/// Writes Point into slot BezierIndex, which must be 0 or 1, of the curve for CurrentIndex,
	/// adding a new curve if there is none. In a new curve the other slot stays Vector3.zero.
	/// </summary>
	public void AddBezierCurvePoint( Vector3 Point )
	{
		for( int i = 0; i < BezierCurves.Count; ++i )
		{
			if( BezierCurves[i].TransformIndex == CurrentIndex )
			{
				BezierCurves[i].vPositions[BezierIndex] = Point;
				return;
			}
		}
		
		BezierCurves.Add( new BezierCurveInfo() );
		BezierCurves[BezierCurves.Count-1].TransformIndex = CurrentIndex;
		BezierCurves[BezierCurves.Count-1].vPositions[BezierIndex] = Point;
	}
}
