using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;

namespace GalbeRio.Views.Common.ComplianceForm
{
    /// <summary>
    /// List of question cells whose rows grow and shrink with their content. It remembers the cells
    /// it has on show so a page can have them all measured again after a view model changed.
    /// </summary>
    public class QuestionListView : ListView
    {
        readonly List<Xamarin.Forms.Cell> _cellsOnShow = new List<Xamarin.Forms.Cell>();

        public QuestionListView()
        {
            HasUnevenRows = true;
        }

        protected override void SetupContent(Xamarin.Forms.Cell content, int index)
        {
            base.SetupContent(content, index);
            if (!_cellsOnShow.Contains(content))
            {
                _cellsOnShow.Add(content);
            }
        }

        protected override void UnhookContent(Xamarin.Forms.Cell content)
        {
            base.UnhookContent(content);
            _cellsOnShow.Remove(content);
        }

        /// <summary>
        /// Asks every cell on show for its size again; view models call this from any thread, so
        /// the request is moved to the main thread.
        /// </summary>
        public void ForceNativeTableUpdate()
        {
            Device.BeginInvokeOnMainThread(() =>
            {
                foreach (var cell in _cellsOnShow.ToList())
                {
                    cell.ForceUpdateSize();
                }
            });
        }
    }
}
