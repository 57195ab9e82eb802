// Stand-in for Unity's engine: GUIText, a screen text that keeps what is set on it and draws nothing.
namespace UnityEngine
{
	public sealed class GUIText : Behaviour
	{
		public string text { get; set; } = "";
		public Font font { get; set; }
		public Color color { get; set; } = Color.white;
	}
}
