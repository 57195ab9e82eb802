// Stand-in for Unity's engine: CharacterController; it keeps its shape, and SimpleMove moves its object over a flat, empty world.
namespace UnityEngine
{
	public class CharacterController : Collider
	{
		public Vector3 center { get; set; }
		public float radius { get; set; } = 0.5f;
		public float height { get; set; } = 2f;

		// The speed of the last move.
		public Vector3 velocity { get; private set; }

		// Moves the object at that speed for this frame's time, along the ground: the speed's y is ignored and
		// there is nothing to fall onto, so no gravity is added. Returns whether the controller is grounded.
		public bool SimpleMove(Vector3 speed)
		{
			speed.y = 0f;
			velocity = speed;
			if (enabled)
				transform.position = transform.position + speed * Time.deltaTime;
			return true;
		}
	}
}
