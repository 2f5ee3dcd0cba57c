/*
 * Base for items shown in selection lists; each subclass supplies its own display text.
 */
namespace GalbeRio.Common.Models
{
    public abstract class BaseSelectionModel
    {
        public abstract string SelectionListDisplayText { get; }
    }
}
