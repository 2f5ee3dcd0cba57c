using Xamarin.Forms;

namespace GalbeRio.CustomControls.Control
{
    /// <summary>
    /// Toolbar item with an IsVisible property: hiding it takes it off its page's toolbar and
    /// showing it puts it back.
    /// </summary>
    public class BindableToolbarItem : ToolbarItem
    {
        public static readonly BindableProperty IsVisibleProperty =
            BindableProperty.Create(nameof(IsVisible), typeof(bool), typeof(BindableToolbarItem), true, propertyChanged: OnIsVisibleChanged);

        /// <summary>
        /// Set before the item is added to a page, it only takes effect when the page's toolbar is
        /// changed through this property later.
        /// </summary>
        public bool IsVisible
        {
            get { return (bool)GetValue(IsVisibleProperty); }
            set { SetValue(IsVisibleProperty, value); }
        }

        static void OnIsVisibleChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var item = (BindableToolbarItem)bindable;
            var toolbarItems = (item.Parent as Page)?.ToolbarItems;
            if (toolbarItems == null)
            {
                return;
            }

            if ((bool)newValue && !toolbarItems.Contains(item))
            {
                toolbarItems.Add(item);
            }
            else if (!(bool)newValue && toolbarItems.Contains(item))
            {
                toolbarItems.Remove(item);
            }
        }
    }
}
