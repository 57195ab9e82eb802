// Stand-in for Unity's engine: ParticleEmitter, a legacy particle effect; it keeps no particles.
namespace UnityEngine
{
	public class ParticleEmitter : Component
	{
		public void ClearParticles() { }
	}
}
