/*
 * Chooses the DataTemplate for each menu entry by reading its RootPageMenuType. Three settable
 * templates cover grid, item and separator entries, and any other value gets a fixed template that
 * builds an empty cell.
 */
using Xamarin.Forms;

namespace GalbeRio.Views.Common.Menu.Selector
{
    public class MenuItemSelector : DataTemplateSelector
    {
        public DataTemplate GridMenuTemplate { get; set; }

        public DataTemplate ItemMenuTemplate { get; set; }

        public DataTemplate SeparatorTemplate { get; set; }


        /// <summary>
        /// Every read returns the same DataTemplate producing an empty ViewCell.
        /// </summary>
        public DataTemplate NothingTemplate
        {
            get
            {
                return _nothingTemplate;
            }
        }

        private readonly DataTemplate _nothingTemplate = new DataTemplate(() => {
            return new ViewCell();
        });


        protected override DataTemplate OnSelectTemplate(object item, BindableObject container)
        {
            // Items must be MenuItem instances: any other type becomes null through the as cast,
            // and reading the property then throws.
            switch ((item as MenuItem).RootPageMenuType)
            {
                case RootPageMenuType.Grid:
                    return GridMenuTemplate;

                case RootPageMenuType.MenuItem:
                    return ItemMenuTemplate;

                case RootPageMenuType.Separator:
                    return SeparatorTemplate;

                // Any enum value not listed above, such as one added later, falls back to the
                // empty ViewCell template.
                default:
                    return NothingTemplate;
            }            
        }


        public MenuItemSelector()
        {
        }
    }
}
