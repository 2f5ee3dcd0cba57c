/*
 * Lists compliance templates either for a position or for a patrol site, and opens the tapped
 * template as a new compliance form. Each constructor builds the matching view model, which serves
 * both as the BindingContext and as the source the tap handler reads from. On a tap, the handler
 * first checks GPS on the main thread and shows an error page if it is off. Otherwise it stamps
 * the template with customer details plus position or patrol-site details, pushes
 * AddCompliancePage and clears the list selection.
 */
using System;
using Xamarin.Forms;
using GalbeRio.Common;
using GalbeRio.Common.Models;
using GalbeRio.Common.Models.ComplianceForm;
using GalbeRio.CustomControls;
using GalbeRio.CustomViews;
using GalbeRio.Helpers;
using GalbeRio.Views.Common.ComplianceForm.ViewModel;
using GalbeRio.Views.Common.MobileTimeClock;

namespace GalbeRio.Views.Common.ComplianceForm
{
    public partial class ComplianceTemplateListPage : BaseContentPage
    {
        /// <summary>
        /// Holds the same object as BindingContext, so the tap handler copies CustomerId and
        /// CustomerName from the list the user is looking at.
        /// </summary>
        BaseComplianceTemplateListViewModel _complianceTemplateListViewModel = null;
        /// <summary>
        /// Site unless the patrol-site constructor sets PatrolSite; the casts in ItemTemplateTapped
        /// rely on this flag matching the view model type.
        /// </summary>
        ComplianceTemplateType _complianceTemplateType = ComplianceTemplateType.Site;
      
        public ComplianceTemplateListPage(PositionModel position, bool isGhTemplateOnly = false, bool hasBackButton = false)
        {
            InitializeComponent();
            BindingContext = _complianceTemplateListViewModel = new ComplianceTemplateListViewModel(isGhTemplateOnly, position, DependencyService.Get<GalbeRio.Common.DependencyService.IDialogService>(),
                DependencyService.Get<Client.Interfaces.IIncidentReportFormService>());
            // The cancel item pops a modal page, so it is added only when the caller asks for it.
            if (hasBackButton)
                ToolbarItems.Add(new ToolbarItem(Constants.ACTIONSHEETVIEW_CANCEL, null, async () => {
                    await Navigation.PopModalAsync();
                }));
        }

        public ComplianceTemplateListPage(Client.Models.PatrolSites.PatrolSite patrolSite)
        {
            InitializeComponent();
            _complianceTemplateType = ComplianceTemplateType.PatrolSite;
            // patrolSite must be non-null, since its CustomerId is read while building the view
            // model.
            BindingContext = _complianceTemplateListViewModel = new PatrolSiteComplianceTemplateListViewModel(patrolSite, patrolSite.CustomerId, string.Empty, DependencyService.Get<GalbeRio.Common.DependencyService.IDialogService>(),
                DependencyService.Get<Client.Interfaces.IIncidentReportFormService>());
            // Unlike the position constructor, this one always adds the cancel item.
            ToolbarItems.Add(new ToolbarItem(Constants.ACTIONSHEETVIEW_CANCEL, null, async () => {
                await Navigation.PopModalAsync(); }));
        }

        void ItemTemplateTapped(object sender, ItemTappedEventArgs e)
        {
            Device.BeginInvokeOnMainThread(async () =>
            {
                var _currentGeoLocator = new GeolocatorManager();
                // If GPS is off, the error page is pushed modally and the handler returns, leaving
                // the template unchanged and the row still selected.
                if (!await _currentGeoLocator.IsGPSEnabledAsync())
                {
                    await Navigation.PushModalAsync(new MobileTimeClockErrorPage(MobileTimeClockErrorType.GPSNotEnabled, TimeClockStatus.UnscheduledShifts));
                    return;
                }

                ComplianceTemplate template = e.Item as ComplianceTemplate;
                // Taps on items that are not ComplianceTemplate end here and also leave the
                // selection in place.
                if (template == null) return;
                // The list item is changed in place, so these values stay on it after the form
                // opens.
                template.LocationId = _complianceTemplateListViewModel.CustomerId;
                template.LocationName = _complianceTemplateListViewModel.CustomerName;
                if(_complianceTemplateType == ComplianceTemplateType.PatrolSite)
                {
                    // Safe only because PatrolSite is set solely alongside a
                    // PatrolSiteComplianceTemplateListViewModel.
                    PatrolSiteComplianceTemplateListViewModel patrolViewModel = (PatrolSiteComplianceTemplateListViewModel)_complianceTemplateListViewModel;
                    template.PatrolSiteId = patrolViewModel.PatrolSite.Id;
                    template.PatrolSiteName = patrolViewModel.PatrolSite.Name;
                }
                else
                {
                    // Site is the default flag, which pairs with the view model from the position
                    // constructor; a null position would throw on the next line.
                    ComplianceTemplateListViewModel generalViewModel = (ComplianceTemplateListViewModel)_complianceTemplateListViewModel;
                    template.PositionId = generalViewModel.Position.Id;
                    template.PositionName = generalViewModel.Position.Name;
                }

                // A form opened inside a modal stack closes that stack; one pushed from the menu pops back.
                var page = new AddCompliancePage(template, Navigation.ModalStack.Count > 0 ? CustomControls.Control.NavigationPopType.PopModal : CustomControls.Control.NavigationPopType.Pop);
                // Selection is cleared only after the push completes.
                await Navigation.PushAsync(page);
                ((ListView)sender).SelectedItem = null;
            });
        }
    }
}
