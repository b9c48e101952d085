// Stands in for the uniSWF Flash player plug-in: a text field (nothing is drawn; the host prints its text).
using System.Text;
using pumpkin.display;

namespace pumpkin.text
{
	public class TextField : DisplayObject
	{
		public string text = string.Empty;

		/// <summary>
		/// The format in use; a fresh field's colour is white.
		/// </summary>
		public TextFormat textFormat = new TextFormat();

		internal override void Dump(StringBuilder sb, int depth)
		{
			sb.Append(' ', depth * 2).Append(name).Append(": \"").Append(text).Append('"').AppendLine();
		}
	}
}
