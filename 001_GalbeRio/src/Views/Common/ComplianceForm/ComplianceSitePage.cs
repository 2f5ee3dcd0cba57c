/*
 * Shows a page bound to a ComplianceSiteViewModel; tapping a listed item opens a
 * ComplianceLocationPage for it, passing on the selection flag given to the constructor.
 */
using System;
using GalbeRio.Common;
using GalbeRio.Common.Interfaces;
using GalbeRio.Common.Models;
using GalbeRio.CustomViews;
using GalbeRio.Views.Common.ComplianceForm.ViewModel;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace GalbeRio.Views.Common.ComplianceForm
{
    public partial class ComplianceSitePage : BaseContentPage
    {
        private bool _isDOLSelectionType;

        public ComplianceSitePage(bool hasBackButton = false, bool isDOLSelectionType = false)
        {
            InitializeComponent();
            BindingContext = new ComplianceSiteViewModel();
            _isDOLSelectionType = isDOLSelectionType;

            // The Cancel item pops a modal page, so it only fits when this page was shown modally.
            if (hasBackButton)
            {
                ToolbarItems.Add(new ToolbarItem(Constants.ACTIONSHEETVIEW_CANCEL, null, async () =>
                {
                    await this.Navigation.PopModalAsync();
                }));
            }
        }

        private void ItemLocationTapped(object sender, ItemTappedEventArgs e)
        {
            // The `as` cast passes null when the tapped item is not an AssignedLocationModel.
            var nextPage = new ComplianceLocationPage(e.Item as AssignedLocationModel, _isDOLSelectionType);
            // The push is not awaited.
            Navigation.PushAsync(nextPage);
        }
    }
}
