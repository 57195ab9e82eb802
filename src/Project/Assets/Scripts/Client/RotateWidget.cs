/*
 * Spins the object about its forward axis by a tenth of RotateValue every 0.05 seconds, from a
 * coroutine started on enable.
 */
using UnityEngine;
using System.Collections;

public class RotateWidget : MonoBehaviour
{
	public float RotateValue = 2.0f;
	

	void OnEnable()
	{
		StartCoroutine(UpdateRot());
	}

	IEnumerator UpdateRot()
	{
		while(true)
		{
			transform.RotateAround(transform.forward, RotateValue * 0.1f);
			
			yield return new WaitForSeconds(0.05f);
		}
	}
}
