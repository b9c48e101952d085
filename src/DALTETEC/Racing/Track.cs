using System.Collections.Generic;
using UnityEngine;
using DALTETEC.Math;
using SBS.Math;

namespace DALTETEC.Racing
{
	/// <summary>
	/// The road. Set up: a GameObject with this component (and a BranchNode, whose Branch Build fills
	/// with the whole road when left empty: TrafficManager spawns traffic on it), posed where the road
	/// starts and facing the way it runs; its children with a Token component, in child order, are the
	/// road pieces (see Token). RacingManager.track must point at it. Build() (OTR_GameManager calls it
	/// when the level starts; it also runs on first use) lays the pieces end to end from this pose.
	/// Track positions are distances along the centre line from the start; trasversal is the sideways
	/// offset in half road widths (-1 left edge, +1 right edge of the travel direction).
	/// </summary>
	public class Track : MonoBehaviour
	{
		protected List<Token> tokens = new List<Token>();
		protected TrackBranch rootBranch;
		protected float length;
		protected int buildCount;

		public float Length { get { EnsureBuilt(); return length; } }

		/// <summary>
		/// Counts the builds, so track data computed before a build is known stale.
		/// </summary>
		public int BuildCount { get { return buildCount; } }

		public void Build()
		{
			tokens.Clear();
			foreach (Transform child in transform)
			{
				Token token = child.GetComponent<Token>();
				if (token != null)
					tokens.Add(token);
			}

			Vector3 forward = transform.forward;
			float yaw = Mathf.Atan2(forward.x, forward.z);
			Vector3 pos = transform.position;
			length = 0.0f;
			foreach (Token token in tokens)
			{
				token.Place(length, pos, yaw);
				pos = token.EndPosition;
				yaw = token.EndYaw;
				length += token.length;
			}

			if (null == rootBranch)
				rootBranch = new TrackBranch();
			rootBranch.startLength = 0.0f;
			rootBranch.Length = length;
			foreach (BranchNode node in GetComponentsInChildren<BranchNode>())
			{
				if (null == node.Branch)
					node.Branch = rootBranch;
			}
			buildCount++;
		}

		protected void EnsureBuilt()
		{
			if (0 == buildCount)
				Build();
		}

		public float GetStartOffset()
		{
			return 0.0f;
		}

		public TrackBranch GetRootBranch()
		{
			EnsureBuilt();
			return rootBranch;
		}

		/// <summary>
		/// The piece at a track position (the first or last one beyond the ends); null for an empty road.
		/// </summary>
		public Token GetTokenAt(float trackPos)
		{
			EnsureBuilt();
			if (0 == tokens.Count)
				return null;
			int lo = 0, hi = tokens.Count - 1;
			while (lo < hi)
			{
				int mid = (lo + hi + 1) / 2;
				if (tokens[mid].StartLength <= trackPos)
					lo = mid;
				else
					hi = mid - 1;
			}
			return tokens[lo];
		}

		/// <summary>
		/// Road point at trackPos (extrapolated along the end tangents beyond the ends), moved sideways by
		/// trasversal half widths, and the unit tangent there. This road has one branch: branch and mask
		/// do not change the answer.
		/// </summary>
		public void EvaluateAt(TrackBranch branch, float trackPos, float trasversal, int mask, ref Vector3 pos, ref Vector3 tangent)
		{
			Token token = GetTokenAt(trackPos);
			if (null == token)
			{
				pos = transform.position + transform.forward * trackPos;
				tangent = transform.forward;
				return;
			}
			token.Evaluate(trackPos - token.StartLength, out pos, out tangent);
			pos += Token.RightOf(tangent) * trasversal * token.width * 0.5f;
		}

		public void EvaluateAt(TrackBranch branch, float trackPos, float trasversal, int mask, ref DALTETECVector3 pos, ref DALTETECVector3 tangent)
		{
			Vector3 p = pos, t = tangent;
			EvaluateAt(branch, trackPos, trasversal, mask, ref p, ref t);
			pos = p;
			tangent = t;
		}

		public void EvaluateAt(TrackBranch branch, float trackPos, float trasversal, int mask, ref SBSVector3 pos, ref SBSVector3 tangent)
		{
			Vector3 p = pos, t = tangent;
			EvaluateAt(branch, trackPos, trasversal, mask, ref p, ref t);
			pos = p;
			tangent = t;
		}

		/// <summary>
		/// Projects a point on the centre line: the nearest piece, the track position, the trasversal and
		/// the unit tangent there. Null for an empty road.
		/// </summary>
		public Token Project(Vector3 p, out float trackPos, out float trasversal, out Vector3 tangent)
		{
			EnsureBuilt();
			Token best = null;
			float bestDist = float.MaxValue;
			trackPos = trasversal = 0.0f;
			tangent = transform.forward;
			for (int i = 0; i < tokens.Count; i++)
			{
				float s, lateral;
				Vector3 t;
				float dist = tokens[i].Project(p, 0 == i, tokens.Count - 1 == i, out s, out lateral, out t);
				if (dist < bestDist)
				{
					bestDist = dist;
					best = tokens[i];
					trackPos = best.StartLength + s;
					trasversal = lateral / (best.width * 0.5f);
					tangent = t;
				}
			}
			return best;
		}
	}
}
