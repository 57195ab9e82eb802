// Stand-in for Unity's engine: CharacterController, a capsule moved by code; with no ground or walls it moves freely along the floor.
namespace UnityEngine
{
	public sealed class CharacterController : Collider
	{
		public Vector3 center { get; set; }
		public float radius { get; set; } = 0.5f;
		public float height { get; set; } = 2f;

		internal override Bounds WorldBounds() { return CapsuleBounds(center, radius, height); }

		// The speed of the last move.
		public Vector3 velocity { get; private set; }

		// Moves by speed (units per second) over this frame; the y speed is ignored, as Unity does, and nothing falls.
		public bool SimpleMove(Vector3 speed)
		{
			speed.y = 0f;
			velocity = speed;
			if (enabled && Time.deltaTime > 0f)
				transform.position = transform.position + speed * Time.deltaTime;
			return true;
		}
	}
}
