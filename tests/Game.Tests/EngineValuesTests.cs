using System;
using UnityEngine;
using Xunit;

public class EngineValuesTests : IDisposable
{
	public EngineValuesTests() { PlayerLoop.Reset(); }

	public void Dispose() { PlayerLoop.Reset(); }

	[Fact]
	public void SetRenderQueue_PutsItsQueueOnTheMaterialsOfItsChildRenderers()
	{
		GameObject effect = new GameObject("Effect");
		GameObject mesh = new GameObject("Mesh");
		mesh.transform.parent = effect.transform;
		MeshRenderer meshRenderer = mesh.AddComponent<MeshRenderer>();
		meshRenderer.material = new Material(Shader.Find("Particles/Additive"));
		effect.AddComponent<SetRenderQueue>().renderQueue = 3100;

		PlayerLoop.Step(0.016f);

		Assert.Equal(3100, meshRenderer.material.renderQueue);
	}
}
