using System.Runtime.CompilerServices;
using UnityEngine;

namespace DALTETEC.Core
{
	/// <summary>
	/// Checks of the framework: a false condition logs an error naming the caller's line; the caller goes on.
	/// </summary>
	public static class Asserts
	{
		public static void Assert(bool condition, [CallerFilePath] string file = "", [CallerLineNumber] int line = 0, [CallerMemberName] string member = "")
		{
			if (!condition)
				Debug.LogError("Assertion failed at " + System.IO.Path.GetFileName(file) + ":" + line + " (" + member + ")");
		}
	}
}
