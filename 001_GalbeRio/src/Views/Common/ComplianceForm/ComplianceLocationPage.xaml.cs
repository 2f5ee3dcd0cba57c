/*
 * Lists the positions at an assigned location and opens the next step for whichever one is tapped.
 * The constructor builds the view model from the location and from form and dialog services taken
 * from DependencyService, then binds it. The tap handler stamps the position with the location's
 * name and id. It then branches on the DOL flag, opening either an occurrence template page or a
 * compliance template list.
 */
using System;
using GalbeRio.Common;
using GalbeRio.Common.DependencyService;
using GalbeRio.Common.Models;
using GalbeRio.CustomViews;
using GalbeRio.Views.Common.ComplianceForm.ViewModel;
using GalbeRio.Views.Common.DailyOccurenceLog.View;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using GalbeRio.CustomControls.Control;

namespace GalbeRio.Views.Common.ComplianceForm
{
    public partial class ComplianceLocationPage : BaseContentPage
    {
        bool _isDOLSelectionType;
        ComplianceLocationViewModel _complianceLocationViewModel;

        public ComplianceLocationPage(AssignedLocationModel assignedLocationModel, bool isDOLSelectionType = false)
        {
            InitializeComponent();
            BindingContext = _complianceLocationViewModel = new ComplianceLocationViewModel(assignedLocationModel, DependencyService.Get<Client.Interfaces.IIncidentReportFormService>(), DependencyService.Get<IDialogService>());
            // Set once at construction, this flag decides which page every later tap opens.
            _isDOLSelectionType = isDOLSelectionType;
        }

        void ItemLocationTapped(object sender, ItemTappedEventArgs e)
        {
            var selectedLocation = e.Item as PositionModel;
            // The tapped position carries the owning location's name and id forward to whichever
            // page is pushed next.
            selectedLocation.CustomerName = _complianceLocationViewModel.assignedLocationModel.Name;
            selectedLocation.CustomerID = _complianceLocationViewModel.assignedLocationModel.LocationId;
            (sender as ListView).SelectedItem = null;

            if (_isDOLSelectionType)
            {
                Device.BeginInvokeOnMainThread(async () =>
                {
                    // The template is awaited on the main thread before the page is built, so the
                    // push happens only after the fetch completes.
                    var template = await _complianceLocationViewModel.GetDigitalOccurrenceTemplate(selectedLocation);
                    var addDOPage = new AddDigitalOccurrencePage(template, NavigationPopType.PopModal);
                    await Navigation.PushAsync(addDOPage);
                });
            }
            else
            {
                var templateForComplianceListPage = new ComplianceTemplateListPage(selectedLocation, false, false);
                Navigation.PushAsync(templateForComplianceListPage);
            }
        }
    }
}
