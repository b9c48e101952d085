namespace DALTETEC.Racing
{
	/// <summary>
	/// A stretch of the track: where it starts (distance along the track), how long it is, and the mask
	/// of the branch kinds it belongs to. Sorted by startLength.
	/// </summary>
	public class TrackBranch : System.IComparable<TrackBranch>, System.IComparable
	{
		public float startLength	= 0.0f;
		public int mask				= ~0;

		public float Length { get; set; }

		public int CompareTo(TrackBranch other)
		{
			return null == other ? 1 : startLength.CompareTo(other.startLength);
		}

		public int CompareTo(object other)
		{
			return CompareTo(other as TrackBranch);
		}
	}
}
