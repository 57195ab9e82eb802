// Stand-in for Unity's engine: GameObject and Transform, the scene graph.
namespace UnityEngine
{
	public sealed class GameObject : Object
	{
	}

	public class Transform : Component
	{
	}
}
