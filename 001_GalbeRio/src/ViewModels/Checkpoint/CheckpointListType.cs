/*
 * Two members: Site is 0 and the default, PatrolSite is 1.
 */
namespace GalbeRio.ViewModels.Checkpoint
{
	public enum CheckpointListType
	{
		Site,
		PatrolSite
	}
}
