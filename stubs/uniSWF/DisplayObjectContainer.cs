// Stands in for the uniSWF Flash player plug-in: an object holding children in display order.
using System.Collections.Generic;
using System.Text;
using pumpkin.text;

namespace pumpkin.display
{
	/// <summary>
	/// Children in display order. A child that is looked up by name and is not there comes into being
	/// on that first look-up (the art that would hold it is missing): a TextField when a TextField is
	/// asked for, else a MovieClip described by the placeholder data under this object's path. So
	/// getChildByName never answers null.
	/// </summary>
	public class DisplayObjectContainer : DisplayObject
	{
		protected List<DisplayObject> children = new List<DisplayObject>();

		public bool mouseChildrenEnabled { get; set; } = true;

		public DisplayObject addChild(DisplayObject child)
		{
			return addChildAt(child, children.Count);
		}

		/// <summary>
		/// Inserts the child at index (clamped to 0..numChildren), taking it from its former parent.
		/// </summary>
		public DisplayObject addChildAt(DisplayObject child, int index)
		{
			if (child.parent != null)
			{
				child.parent.removeChild(child);
			}
			if (index < 0)
			{
				index = 0;
			}
			if (index > children.Count)
			{
				index = children.Count;
			}
			children.Insert(index, child);
			child.parent = this;
			return child;
		}

		/// <summary>
		/// Removes the child; an object that is not a child of this one is ignored.
		/// </summary>
		public DisplayObject removeChild(DisplayObject child)
		{
			if (child != null && children.Remove(child))
			{
				child.parent = null;
			}
			return child;
		}

		public T getChildByName<T>(string childName) where T : DisplayObject
		{
			foreach (DisplayObject child in children)
			{
				if (child.name == childName)
				{
					return child as T;
				}
			}
			string path = string.IsNullOrEmpty(dataPath) ? childName : dataPath + "/" + childName;
			DisplayObject made;
			if (typeof(T) == typeof(TextField))
			{
				made = new TextField();
			}
			else
			{
				made = new MovieClip(SymbolData.Find(path), path);
			}
			made.name = childName;
			made.dataPath = path;
			addChild(made);
			return made as T;
		}

		internal override void Advance()
		{
			foreach (DisplayObject child in children.ToArray())
			{
				if (child.parent == this)
				{
					child.Advance();
				}
			}
		}

		internal override void Dump(StringBuilder sb, int depth)
		{
			DumpLine(sb, depth);
			foreach (DisplayObject child in children)
			{
				if (child.visible)
				{
					child.Dump(sb, depth + 1);
				}
			}
		}

		protected virtual void DumpLine(StringBuilder sb, int depth)
		{
			base.Dump(sb, depth);
		}

		/// <summary>
		/// The first visible clip of that name, depth first, children in order, under visible clips only.
		/// </summary>
		internal MovieClip FindVisibleClip(string clipName)
		{
			foreach (DisplayObject child in children)
			{
				if (!child.visible)
				{
					continue;
				}
				if (child is MovieClip && child.name == clipName)
				{
					return (MovieClip)child;
				}
				DisplayObjectContainer container = child as DisplayObjectContainer;
				MovieClip found = (container != null) ? container.FindVisibleClip(clipName) : null;
				if (found != null)
				{
					return found;
				}
			}
			return null;
		}
	}
}
