/*
 * A unit that builds itself at runtime. Init must run before Start, because Start applies the Skin
 * to the Model that Init creates. Init loads the ResCreature record for ResIndex, instantiates the
 * model and a material copy, and adds a NavMeshAgent, a capsule collider, a kinematic Rigidbody,
 * and Player and AI controllers. Update records per-frame velocity and returns to the looping Idle
 * animation when a play-once clip stops. Attack timing uses fAttackTime and fAttackRate, range
 * checks add both collider radii to a margin, and MoveTo hands a NavMesh path to the agent.
 */
using UnityEngine;


public class Creature : MonoBehaviour {
	
	
	public GameObject 		Model;
	public Material			Skin;
	public ResCreature		Res_Creature;

	public NavMeshAgent 		NaviAgent;
	public CapsuleCollider 		CapsuleCollision;
	public Rigidbody			RigidBody;

	public PlayerController		PlayerCtrl;
	public AIController			AICtrl;

	public int Index;
	public int ResIndex;
	public int TeamIndex;

	public Vector3	PrevPosition;
	public Vector3	Velocity;
	public float	CurrentSpeed;

	public GameObject Target;
	public Vector3 	Destination;
	
	public AnimationState 	CurrentAnimState;
	public bool 			bIsAttacking = false;

	NavMeshPath Path = new NavMeshPath();
	
	public float fAttackTime;
	public float fAttackRate = 3.0f;
	
	//////////////////////////////////////////////////////////////////////////////////////////
	public void Init( int idx, int iResIndex, int iTeamIndex, Vector3 vPos, Quaternion qRot  )
	{

		Index = idx;
		ResIndex = iResIndex;
		TeamIndex = iTeamIndex;
	
		Res_Creature = ResouceManager.instance.GetRes(ResIndex);

		Model = Instantiate(	Resources.Load(Res_Creature.ResModelPath), Vector3.zero, Quaternion.identity) as GameObject;
		Model.transform.parent = transform;

		// Instantiate on a Material makes a separate copy for this creature.
		Skin = Instantiate(		Resources.Load(Res_Creature.ResMtrlPath), Vector3.zero, Quaternion.identity) as Material;

		NaviAgent = gameObject.AddComponent(typeof(NavMeshAgent)) as NavMeshAgent;
		NaviAgent.height = 0.6f;
		NaviAgent.radius = 0.2f;
		NaviAgent.angularSpeed = 5000.0f;
		NaviAgent.stoppingDistance = 0;
		
		// In Unity a lower avoidancePriority means more importance, so team 0 agents give way less
		// than other teams.
		if( iTeamIndex == 0 )
			NaviAgent.avoidancePriority = 10;
		else 
			NaviAgent.avoidancePriority = 99;

		CapsuleCollision = gameObject.AddComponent(typeof(CapsuleCollider)) as CapsuleCollider;
		CapsuleCollision.height = 0.6f;
		CapsuleCollision.radius = 0.2f;		
		CapsuleCollision.center = new Vector3( 0.0f, 0.3f, 0.0f );
		
		RigidBody = gameObject.AddComponent(typeof(Rigidbody)) as Rigidbody;
		// Being kinematic with no gravity, the body is moved by the agent and by transform writes,
		// not by physics forces.
		RigidBody.isKinematic = true;
		RigidBody.useGravity = false;
		RigidBody.mass = 200.0f;

		PlayerCtrl = base.gameObject.AddComponent(typeof(PlayerController)) as PlayerController;
		AICtrl = base.gameObject.AddComponent(typeof(AIController)) as AIController;
		AICtrl.SetEnable(true);

		// Only the player controller is switched off here; the AI controller was enabled just
		// above.
		ChangeController( false );

		Target = null;

		tag = "Creatures";
		gameObject.layer = 8;
		transform.position = vPos;
		transform.rotation = qRot;

	}

	void Awake()
	{
	}

	void Start () 
	{
		SetSkin( Skin );
		
		PlayAnimation( "Idle", true );

		bIsAttacking = false;
	}
		
	void Update () 
	{
		UpdateMove();
		UpdateAnimation();
	}
	

	void OnDestroy()
	{
	}
	
	void OnApplicationQuit()
	{
	}

	void ChangeController( bool bToPC )
	{
		if( bToPC )
		{
			PlayerCtrl.SetEnable(true);
		}
		else
		{

			PlayerCtrl.SetEnable(false);
		}
	}
	
	void SetSkin( Material mtrl )
	{
		if( Model == null )	return;
		
		SkinnedMeshRenderer smr = Model.GetComponentInChildren<SkinnedMeshRenderer>();
		if( smr != null )
		{
			if( smr.materials.Length > 0 )
			{
				// On a skinned mesh only the main material is replaced.
				smr.material = mtrl;
			}
		}
		else
		{
			MeshRenderer mr = Model.GetComponentInChildren<MeshRenderer>();
			if( mr != null && mr.materials.Length > 0 )
			{
				// Renderer.materials returns a copy, so the edited array has to be assigned back
				// for the change to take effect.
				Material[] mats = mr.materials;
				mats[0] = mtrl;
				mr.materials = mats;
			}
		}
		
		Skin = mtrl;
	}
	

	void UpdateMove()
	{
		// 움직일때 건물때문에 회전하지 않도록...
		if( bIsAttacking && Target != null )
		{
			transform.LookAt( Target.transform, Vector3.up );
		}
		
		// Velocity is the movement over one frame, and CurrentSpeed is that per second. For
		// example, 0.05 units moved in 0.02 s gives 2.5.
		Velocity = transform.position - PrevPosition;
		CurrentSpeed = Velocity.magnitude / Time.deltaTime;
		PrevPosition = transform.position;
	}
	
	void ClearPaths()
	{
		Path.ClearCorners();
	}
	
	void UpdateAnimation()
	{
		if( Model == null )		return;
		
		// Looping clips never end by themselves, so only play-once clips such as Attack trigger
		// AnimEnd.
		if( Model.animation.wrapMode == WrapMode.Loop )
			return;
		
		if( Model.animation.isPlaying == false )
		{
			AnimEnd();
		}
	}
	
	public bool IsAttacking()
	{
		return bIsAttacking;
	}
	
	public void AnimEnd()
	{
		PlayIdle();
		
		bIsAttacking = false;
	}
	
	public bool IsCanAttack()
	{
		// With fAttackRate 3 and the last attack at 10 s, this is true only after 13 s, when not
		// attacking, and only if the target is in range or there is no target at all.
		if( fAttackTime + fAttackRate < Time.time && bIsAttacking == false )
		{
			if( Target != null )
			{
				return IsInAttackRange( GetTargetToCreature() );
			}
			
			return true;
		}
		
		return false;
	}

	public void Attack()
	{
		PlayAnimation( "Attack", false );

		fAttackTime = Time.time;
		bIsAttacking = true;
	}

	public void PlayIdle()
	{
		PlayAnimation( "Idle", true );
	}
	
	public void PlayAnimation( string szAnim, bool bIsLoop )
	{
		if( Model == null )		return;
		
		// 중복 경우 처리.
		if( Model.animation.wrapMode == WrapMode.Loop && bIsLoop && CurrentAnimState != null && CurrentAnimState.name == szAnim )
			return;

		if( bIsLoop )
			Model.animation.wrapMode = WrapMode.Loop;
		else
			Model.animation.wrapMode = WrapMode.Once;
		
		Model.animation.CrossFade( szAnim );
		CurrentAnimState = Model.animation[szAnim];
	}
	
	public bool IsInSiteRange( Creature ct )
	{
		float Site = 50;  
		// With both radii at 0.2 this gives 50.4.
		float BlankSpace = CapsuleCollision.radius + ct.CapsuleCollision.radius + Site;
		
		if( BlankSpace >= Vector3.Distance( GetPosition(), ct.GetPosition() ) )
			return true;
		
		return false;
	}
    
	public float GetAttackRange(Creature ct)
    {
        float BlankSpace = 0.5f; 

		// This must stay equal to the range used in IsInAttackRange: 0.2 + 0.2 + 0.5 = 0.9 for
		// default radii.
		return CapsuleCollision.radius + ct.CapsuleCollision.radius + BlankSpace;
	}
	
	public bool IsInAttackRange( Creature ct )
	{
		float BlankSpace = 0.5f; 

		float Range = CapsuleCollision.radius + ct.CapsuleCollision.radius + BlankSpace;
		
		if( Range >= Vector3.Distance( GetPosition(), ct.GetPosition() ) )
			return true;
		
		return false;
	}
	
	public float GetRemainingDistance()
	{
		return NaviAgent.remainingDistance;
	}

	public void SetTarget(GameObject go)
	{
		Target = go;
	}
	
	public GameObject GetTarget()
	{
		return Target;
	}
	
	public Creature GetTargetToCreature()
	{
		if( Target == null )
			return null;
		
		return Target.GetComponent<Creature>();
	}
	
	public int GetTeamIndex()
	{
		return TeamIndex;
	}
	
	public void SetPosition( Vector3 v )
	{
		transform.position = v;
	}
	
	public void SetRotation(Quaternion q)
	{
		transform.rotation = q;
	}

	public void SetLocalEulerRotation(Vector3 r)
	{
		transform.localEulerAngles = r;
	}

	public Vector3 GetPosition()
	{
		return transform.position;
	}
	
	public Quaternion GetRotation()
	{
		return transform.rotation;
	}

	public Vector3 GetEulerRotation()
	{
		return transform.localEulerAngles;
	}

	public void SetDestination(Vector3 v)
	{
		// Destination 강제 수정.
		Destination = v;
	}
	
	public Vector3 GetDestination()
	{
		return Destination;
	}
	
	public void MoveStop()
	{
		NaviAgent.Stop();
		
		// Setting Destination to the current position makes the stop visible to readers of
		// GetDestination.
		SetDestination( transform.position );
	}
	
	public void MoveTo(Vector3 v)
	{
		ClearPaths();

		// 나빠스 계산.
		if( NavMesh.CalculatePath( transform.position, v,  -1, Path ) )
		{
			NaviAgent.SetPath( Path );
			// The final path corner becomes Destination.
			SetDestination( Path.corners[Path.corners.Length-1] );
		}
		else
		{

		}
	}
}
