// Stands in for the uniSWF Flash player plug-in: an event passed to listeners and frame scripts.
namespace pumpkin.events
{
	/// <summary>
	/// An event: its type, the object it was dispatched to (target) and the object whose listener runs (currentTarget).
	/// </summary>
	public class CEvent
	{
		public string type;

		public object target;

		public object currentTarget;

		public CEvent(string type)
		{
			this.type = type;
		}
	}
}
