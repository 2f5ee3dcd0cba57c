namespace GalbeRio.Common.Models.BaseUI
{
    /// <summary>
    /// What a tab asks its tabbed host to do: which tab to refresh and whose counter to change.
    /// </summary>
    public class EventDetail
    {
        public string TabToRefresh { get; set; }
        public string TabCountToUpdate { get; set; }
        public int DocumentCount { get; set; }
    }
}
