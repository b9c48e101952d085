using UnityEngine;

namespace DALTETEC.Racing
{
	/// <summary>
	/// Marks a branch of the road under the Track object. Track.Build() gives a node left empty the
	/// whole road (the root branch, every mask bit set).
	/// </summary>
	public class BranchNode : MonoBehaviour
	{
		protected TrackBranch branch;

		public TrackBranch Branch
		{
			get { return branch; }
			set { branch = value; }
		}
	}
}
