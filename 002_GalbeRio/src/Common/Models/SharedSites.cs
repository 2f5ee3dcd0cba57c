/*
 * Sharing settings for one site: a shared flag, an optional site managing permission and an
 * auto-publish flag.
 */
namespace GalbeRio.Common.Models
{
    public class SharedSites
    {
        public int SiteID { get; set; }
        public bool IsShared { get; set; }
        public bool? SiteManagingAllowed { get; set; }
        public bool AutoPublishEnabled { get; set; }
    }
}
