/*
 * A plain data holder for one selectable item: its name, its numeric id and whether it is
 * selected.
 */
namespace GalbeRio.CustomViews
{
	public class SelectionResult
    {
		public string SelectionName { get; set; }
		public int    SelectionId   { get; set; }
		public bool   IsSelected    { get; set; }

        /// <summary>
        /// Stores all three values exactly as given, with no checks.
        /// </summary>
        public SelectionResult(string selectionName, int selectionId, bool isSelected)
        {
            SelectionName = selectionName;
            SelectionId   = selectionId;
            IsSelected    = isSelected;
        }
	}
}
