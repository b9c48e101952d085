// Stands in for the uniSWF Flash player plug-in: the properties every shown object has (nothing is drawn).
using System.Text;
using pumpkin.events;

namespace pumpkin.display
{
	public class DisplayObject : EventDispatcher
	{
		public string name { get; set; }

		public float x { get; set; }

		public float y { get; set; }

		public float scaleX { get; set; } = 1f;

		public float scaleY { get; set; } = 1f;

		public float alpha { get; set; } = 1f;

		public bool visible { get; set; } = true;

		public bool mouseEnabled { get; set; } = true;

		public DisplayObjectContainer parent { get; internal set; }

		/// <summary>
		/// The path of the placeholder data that describes this object ("SymbolClass/child/child").
		/// </summary>
		internal string dataPath;

		/// <summary>
		/// Advances the timeline one frame (clips only).
		/// </summary>
		internal virtual void Advance()
		{
		}

		/// <summary>
		/// Writes this object's line and, for containers, its visible children's, indented by depth.
		/// </summary>
		internal virtual void Dump(StringBuilder sb, int depth)
		{
			sb.Append(' ', depth * 2).Append(name).AppendLine();
		}
	}
}
