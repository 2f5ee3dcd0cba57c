using System.Linq;
using Xamarin.Forms;

namespace GalbeRio.Helpers
{
    public static class TableViewHelper
    {
        /// <summary>
        /// The section of the table that holds the cell, or null when no section does.
        /// </summary>
        public static TableSection FindContainingTableSection(TableView tableView, Cell cell)
        {
            return tableView.Root.FirstOrDefault(section => section.Contains(cell));
        }
    }
}
