using UnityEngine;
using DALTETEC.Racing;

/// <summary>
/// Where an object is on the road of RacingManager.Instance.track: its position projected on the
/// centre line. Computed when read (again only once the object has moved or the track was rebuilt), so
/// the figures are right as soon as the track is built; before that (or without a track) the last
/// figures, zero at first, and a null Token.
/// </summary>
public class VehicleTrackData : MonoBehaviour
{
	public int branchesMask = ~0;

	protected Track track;
	protected int builtWith = -1;
	protected Vector3 computedAt;
	protected float trackPosition;
	protected float trasversal;
	protected Vector3 tokenTangent = Vector3.forward;
	protected Token token;

	public float TrackPosition { get { Refresh(false); return trackPosition; } }
	public float Trasversal { get { Refresh(false); return trasversal; } }
	public Vector3 TokenTangent { get { Refresh(false); return tokenTangent; } }
	public Token Token { get { Refresh(false); return token; } }
	public TrackBranch TrackBranch { get { Refresh(false); return null == track ? null : track.GetRootBranch(); } }

	public void ForceUpdate()
	{
		Refresh(true);
	}

	/// <summary>
	/// For an object that does not move (such as the Finish): computes its figures now.
	/// </summary>
	public void OnPostInit()
	{
		Refresh(true);
	}

	protected void Refresh(bool force)
	{
		RacingManager manager = RacingManager.Instance;
		if (null == manager || null == manager.track)
			return;
		Vector3 pos = transform.position;
		if (!force && manager.track == track && track.BuildCount == builtWith && pos == computedAt)
			return;
		track = manager.track;
		token = track.Project(pos, out trackPosition, out trasversal, out tokenTangent);
		builtWith = track.BuildCount;
		computedAt = pos;
	}
}
