/*
 * Builds the wage advancement history page by resolving the advancement and dialog services
 * through DependencyService and passing them to its view model. Each LoadList event from the
 * tabbed base class then runs the view model's RefreshCommand to reload the list.
 */
using GalbeRio.Client.Interfaces;
using GalbeRio.Common.DependencyService;
using GalbeRio.ViewModels.WadgeAdvancement;
using GalbeRio.Views.GenericView.TabbedViewBase;
using Xamarin.Forms;

namespace GalbeRio.Views.Common.WadgeAdvancement
{
    public partial class WageAdvancementHistoryPage : TabbedBaseContentView
    {
        public WageAdvancementHistoryPage()
        {
            InitializeComponent();

            var service = DependencyService.Get<IWageAdvancementService>();
            var dialog = DependencyService.Get<IDialogService>();
            var viewModel = new WageAdvancementHistoryViewModel(service, dialog);
            this.BindingContext = viewModel;

            this.LoadList += (o, args) => { viewModel.RefreshCommand.Execute(null); };
        }
    }
}
