// Stands in for the uniSWF Flash player plug-in: the root of what is shown (nothing is drawn). Click and
// Dump are for the host, which clicks clips by name and prints the stage as text.
using System.Text;
using pumpkin.events;

namespace pumpkin.display
{
	public class Stage : DisplayObjectContainer
	{
		public Stage()
		{
			name = "stage";
		}

		/// <summary>
		/// Clicks the first visible clip of that name: MOUSE_ENTER, MOUSE_DOWN, CLICK, each to its listeners
		/// if it has any. False when no visible clip has that name.
		/// </summary>
		public bool Click(string clipName)
		{
			MovieClip clip = FindVisibleClip(clipName);
			if (clip == null)
			{
				return false;
			}
			clip.dispatchEvent(new MouseEvent(MouseEvent.MOUSE_ENTER));
			clip.dispatchEvent(new MouseEvent(MouseEvent.MOUSE_DOWN));
			clip.dispatchEvent(new MouseEvent(MouseEvent.CLICK));
			return true;
		}

		/// <summary>
		/// The visible display tree, one line per object, indented: name, (symbol), frame/total [label]
		/// playing for clips of more than one frame; name: "text" for text fields.
		/// </summary>
		public string Dump()
		{
			StringBuilder sb = new StringBuilder();
			Dump(sb, 0);
			return sb.ToString();
		}
	}
}
