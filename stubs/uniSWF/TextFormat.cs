// Stands in for the uniSWF Flash player plug-in: a text field's format (only its colour is used).
using UnityEngine;

namespace pumpkin.text
{
	public class TextFormat
	{
		public Color color = Color.white;
	}
}
