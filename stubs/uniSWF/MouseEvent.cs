// Stands in for the uniSWF Flash player plug-in: the mouse event types the game listens to.
namespace pumpkin.events
{
	public class MouseEvent : CEvent
	{
		public const string CLICK = "click";

		public const string MOUSE_DOWN = "mouseDown";

		public const string MOUSE_ENTER = "mouseEnter";

		public const string MOUSE_LEAVE = "mouseLeave";

		public MouseEvent(string type) : base(type)
		{
		}
	}
}
