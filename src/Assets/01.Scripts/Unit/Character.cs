/*
 * A MonoBehaviour whose Start and Update do nothing.
 */
using UnityEngine;

public class Character : MonoBehaviour {

	void Start () 
	{
	
	}

	void Update () 
	{
	
	}
}
