/*
 * Site is 0 and the default value; PatrolSite is 1.
 */
namespace GalbeRio.Views.Manager.SiteCheckpoint.SiteCheckpointList
{
	public enum SiteCheckpointListPageType
	{
		Site,
        PatrolSite
	}
}
