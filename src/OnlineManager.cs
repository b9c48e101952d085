using SBS.Math;

/// <summary>
/// The online session (none in this game): holds the world direction a replay would shift the
/// helicopter along.
/// </summary>
public class OnlineManager
{
	protected static OnlineManager instance = new OnlineManager();
	public static OnlineManager Instance { get { return instance; } }

	public SBSVector3 _dir_world = SBSVector3.forward;
}
