// Stands in for the uniSWF Flash player plug-in: the behaviour on the UI camera that owns the stage and
// plays its clips, one frame per engine frame.
using pumpkin.display;
using UnityEngine;

namespace pumpkin.swf
{
	public class MovieClipOverlayCameraBehaviour : MonoBehaviour
	{
		/// <summary>
		/// Name of the GameObject (the UI camera) that holds the behaviour.
		/// </summary>
		public static string overlayCameraName = "UICamera";

		protected Stage _stage = new Stage();

		/// <summary>
		/// The behaviour on the GameObject named overlayCameraName; the object is made and the behaviour
		/// added when missing.
		/// </summary>
		public static MovieClipOverlayCameraBehaviour instance
		{
			get
			{
				GameObject go = GameObject.Find(overlayCameraName);
				if (go == null)
				{
					go = new GameObject(overlayCameraName);
				}
				MovieClipOverlayCameraBehaviour behaviour = go.GetComponent<MovieClipOverlayCameraBehaviour>();
				if (behaviour == null)
				{
					behaviour = go.AddComponent<MovieClipOverlayCameraBehaviour>();
				}
				return behaviour;
			}
		}

		public Stage stage => _stage;

		private void Update()
		{
			_stage.Advance();
		}
	}
}
