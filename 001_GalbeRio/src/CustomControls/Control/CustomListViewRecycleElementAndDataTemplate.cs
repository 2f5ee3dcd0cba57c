using Xamarin.Forms;

namespace GalbeRio.CustomControls.Control
{
    /// <summary>
    /// List view that recycles its cells per data template, for long lists whose rows pick their
    /// template by item.
    /// </summary>
    public class CustomListViewRecycleElementAndDataTemplate : ListView
    {
        public CustomListViewRecycleElementAndDataTemplate() : base(ListViewCachingStrategy.RecycleElementAndDataTemplate)
        {
        }
    }
}
