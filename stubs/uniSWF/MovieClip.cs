// Stands in for the uniSWF Flash player plug-in: a clip of a library symbol with its timeline
// (nothing is drawn; frames and labels come from the placeholder data, see SymbolData).
using System;
using System.Collections.Generic;
using System.Text;
using pumpkin.events;
using UnityEngine;

namespace pumpkin.display
{
	/// <summary>
	/// A timeline clip. As in Flash it plays from frame 1 when made (unless frame 1 stops it), advances one
	/// frame per engine frame while on the stage, loops after its last frame, stops by itself where the
	/// data says, and runs the frame script of each frame the playhead enters (by playing or by a goto
	/// that lands on another frame).
	/// </summary>
	public class MovieClip : DisplayObjectContainer
	{
		protected string symbol;

		internal SymbolData data;

		protected int frame = 1;

		protected bool playing;

		protected Dictionary<int, Action<CEvent>> frameScripts = new Dictionary<int, Action<CEvent>>();

		/// <summary>
		/// An empty clip of one frame.
		/// </summary>
		public MovieClip() : this(SymbolData.Find(string.Empty), string.Empty)
		{
		}

		/// <summary>
		/// A clip of the symbol "Flash/file.swf:SymbolClass", named after its class until the game names it.
		/// </summary>
		public MovieClip(string symbol) : this(SymbolData.Find(ClassOf(symbol)), ClassOf(symbol))
		{
			this.symbol = symbol;
			name = dataPath;
		}

		internal MovieClip(SymbolData data, string path)
		{
			this.data = data;
			dataPath = path;
			playing = !data.StopsAt(1);
		}

		public int currentFrame => frame;

		public int totalFrames => data.totalFrames;

		/// <summary>
		/// The label of the current frame or of the nearest labelled frame before it; null when none.
		/// </summary>
		public string currentLabel => data.LabelAt(frame);

		public void play()
		{
			playing = true;
		}

		public void stop()
		{
			playing = false;
		}

		/// <summary>
		/// Goes to the frame (clamped to 1..totalFrames) and stops.
		/// </summary>
		public void gotoAndStop(int frameNumber)
		{
			GoTo(frameNumber, false);
		}

		/// <summary>
		/// Goes to the label (any case) and stops; an unknown label is logged and the clip stays.
		/// </summary>
		public void gotoAndStop(string label)
		{
			int labelFrame = FrameOf(label);
			if (labelFrame > 0)
			{
				GoTo(labelFrame, false);
			}
		}

		public void gotoAndPlay(int frameNumber)
		{
			GoTo(frameNumber, true);
		}

		public void gotoAndPlay(string label)
		{
			int labelFrame = FrameOf(label);
			if (labelFrame > 0)
			{
				GoTo(labelFrame, true);
			}
		}

		/// <summary>
		/// Sets the script of a frame (one per frame, as in Flash; null removes it).
		/// </summary>
		public void addFrameScript(int frameNumber, Action<CEvent> handler)
		{
			if (handler == null)
			{
				frameScripts.Remove(frameNumber);
			}
			else
			{
				frameScripts[frameNumber] = handler;
			}
		}

		public void addFrameScript(string label, Action<CEvent> handler)
		{
			int labelFrame = FrameOf(label);
			if (labelFrame > 0)
			{
				addFrameScript(labelFrame, handler);
			}
		}

		protected int FrameOf(string label)
		{
			int labelFrame = data.FrameOf(label);
			if (labelFrame == 0)
			{
				Debug.LogError("MovieClip " + name + " (" + dataPath + "): no frame label " + label);
			}
			return labelFrame;
		}

		protected void GoTo(int frameNumber, bool play)
		{
			int target = Math.Clamp(frameNumber, 1, data.totalFrames);
			bool moved = target != frame;
			frame = target;
			playing = play;
			if (moved)
			{
				EnterFrame();
			}
		}

		/// <summary>
		/// The playhead entered the current frame: the authored stop, then the frame script.
		/// </summary>
		protected void EnterFrame()
		{
			if (data.StopsAt(frame))
			{
				playing = false;
			}
			Action<CEvent> script;
			if (frameScripts.TryGetValue(frame, out script))
			{
				CEvent evt = new CEvent("frameScript");
				evt.target = this;
				evt.currentTarget = this;
				Call(script, evt);
			}
		}

		internal override void Advance()
		{
			if (playing && data.totalFrames > 1)
			{
				frame = (frame >= data.totalFrames) ? 1 : (frame + 1);
				EnterFrame();
			}
			base.Advance();
		}

		protected override void DumpLine(StringBuilder sb, int depth)
		{
			sb.Append(' ', depth * 2).Append(name);
			if (symbol != null)
			{
				sb.Append(" (").Append(symbol).Append(')');
			}
			if (data.totalFrames > 1)
			{
				sb.Append(' ').Append(frame).Append('/').Append(data.totalFrames);
				string label = currentLabel;
				if (label != null)
				{
					sb.Append(" [").Append(label).Append(']');
				}
				if (playing)
				{
					sb.Append(" playing");
				}
			}
			sb.AppendLine();
		}

		protected static string ClassOf(string symbol)
		{
			return symbol.Substring(symbol.LastIndexOf(':') + 1);
		}
	}
}
