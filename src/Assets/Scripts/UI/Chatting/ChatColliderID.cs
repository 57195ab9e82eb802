/*
 * Holds an ID, a user name and a type value on a GameObject, serialized by Unity.
 */
using UnityEngine;

public class ChatColliderID : MonoBehaviour {
	
	[SerializeField]
	public string ID;
	
	[SerializeField]
	public string UserName;
	
	[SerializeField]
	public int type;
}
