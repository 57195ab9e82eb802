/*
 * Rains a projectile down onto random spots around the enemies in view, one every AppearTime
 * seconds. PlayRain picks every landing point and start point up front. SpawnProj then fires them
 * from the last index down and returns the maker to the ProjectilePool.
 */
using UnityEngine;
using System.Collections;

public class ProjRainMaker : MonoBehaviour
{
	private float AppearTime = 0.3f;
	
	private int Count;
	private float Speed;
	private int ProjectileID;
	private Vector3[] RandPos;
	private Vector3[] RandDest;
	private Vector3 DestNormal;
	
	public void PlayRain(GameController InGC, Unit InOwner, int InProjID, int InCount, float InSpeed, float InAppearTime = 0.3f)
	{
		ProjectileID = InProjID;
		Count = InCount;
		RandPos = new Vector3[Count];
		RandDest = new Vector3[Count];
		Speed = InSpeed;
		AppearTime = InAppearTime;
		
		float fLeft = 999999.0f;
		float fRight = -99999.0f;
		float fY = 0.0f;
		float fTop = 999999.0f;
		float fBottom = -99999.0f;
		
		// Finds the x and z bounds of living enemy units within the owner's sight range. fY ends
		// up as the height of the last such unit.
		for(int a = 0; a < InGC.GetUnitNum(); ++a)
		{
			Unit ut = InGC.GetUnit(a);
			if(ut.GetTeamIndex() == InOwner.GetTeamIndex())
				continue;
			
			if(ut.bIsDied == true)
				continue;
			
			if(InOwner.IsInSiteRange(ut) == false)
				continue;
			
			fY = ut.transform.position.y;
			
			if(fLeft > ut.transform.position.x)
				fLeft = ut.transform.position.x;
			if(fRight < ut.transform.position.x)
				fRight = ut.transform.position.x;
			
			if(fTop > ut.transform.position.z)
				fTop = ut.transform.position.z;
			if(fBottom < ut.transform.position.z)
				fBottom = ut.transform.position.z;
		}
		
		// adjust
		fLeft -= 10.0f;
		fRight += 10.0f;
		fTop -= 5.0f;
		fBottom += 5.0f;
		
		for(int a = 0; a < Count; ++a)
		{
			// The int cast truncates each bound before scaling. A left edge of 12.7 gives 120, and
			// a pick such as 153 becomes 15.3.
			RandDest[a].x = Random.Range((int)fLeft*10.0f, (int)fRight*10.0f)/10.0f;
			RandDest[a].y = fY;
			RandDest[a].z = Random.Range((int)fTop*10.0f, (int)fBottom*10.0f)/10.0f;
			
			// Start points sit 80 units above the landing point, shifted -3 to +2 on x and z,
			// because the int Random.Range excludes its upper bound.
			RandPos[a].x = RandDest[a].x + (Random.Range(0, 6) - 3);
			RandPos[a].y = fY + 80;
			RandPos[a].z = RandDest[a].z + (Random.Range(0, 6) - 3);
		}
		
		StartCoroutine(SpawnProj());
	}
	
	IEnumerator SpawnProj()
	{
		while(true)
		{
			if(Count <= 0)
			{
				gameObject.SetActive(false);
				Singleton< ProjectilePool >.instance.ReturnRainMaker(this);
				yield break;
			}
			
			Projectile proj = Singleton< ProjectilePool >.instance.GetProjectile(ProjectileID);
			proj.SetRainFall(RandPos[Count-1], RandDest[Count-1], Speed);
			--Count;
			
			yield return new WaitForSeconds(AppearTime);
		}
	}
}
