/*
 * Sets every child renderer's material to renderQueue once at Start; later changes to the field
 * have no effect.
 */
using UnityEngine;

public class SetRenderQueue : MonoBehaviour
{
	private Renderer[] _renderers;
	public int renderQueue = 3000;

	void Start()
	{
		_renderers = this.GetComponentsInChildren<Renderer>();
		
		foreach(Renderer r in _renderers)
			{
				r.material.renderQueue = renderQueue;
			}
	}
}
