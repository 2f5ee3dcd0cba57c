/*
 * Lists customer sites through CustomerSiteViewModel and, when a site is tapped, opens a follow-up
 * page for it: the sign-on sheet, a tabbed incident-report view or the compliance template list.
 * Which page opens depends on the "Source" entry in the page's Parameters. That entry must be set
 * before any tap, because SiteTapped parses it as a MenuItemEnum name. When the page is shown
 * modally, a Cancel toolbar item closes it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GalbeRio.Client.Interfaces;
using GalbeRio.Common.DependencyService;
using GalbeRio.Common.Models;
using GalbeRio.CustomViews;
using GalbeRio.Views.Common.ComplianceForm;
using GalbeRio.Views.Common.Menu;
using GalbeRio.Views.Common.SignOnSheet;
using GalbeRio.Views.GenericView.TabbedViewBase;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using GalbeRio.Common;
using GalbeRio.Views.Common.CustomerSite;

namespace GalbeRio.Views.Common
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CustomerManagedSitesPage : BaseContentPage
    {
        public CustomerManagedSitesPage(bool isPushModal = false)
        {
            InitializeComponent();
            BindingContext = new CustomerSiteViewModel(DependencyService.Get<IDialogService>(), DependencyService.Get<ICompanyService>());
            
            // Cancel is added only for modal display, because it closes the page with
            // PopModalAsync rather than popping the navigation stack.
            if (isPushModal)
                ToolbarItems.Add(new ToolbarItem("Cancel", null, async () => { await Navigation.PopModalAsync(); }));
        }

        void SiteTapped(object sender, ItemTappedEventArgs e)
        {
            var item = e.Item as PositionModel;
            
            // Source must hold the exact name of a MenuItemEnum member, such as "SignOnRegister".
            // Enum.Parse compares case-sensitively here and throws on any other text.
            var parameter = Parameters.FirstOrDefault(p => p.Key == "Source");
            var sourcePageEnum = (MenuItemEnum)Enum.Parse(typeof(MenuItemEnum), parameter.Value);

            // Any Source value other than the three cases below falls through and leaves the page
            // where it is.
            switch (sourcePageEnum)
            {
                case MenuItemEnum.SignOnRegister:
                    Navigation.PushAsync(new SignOnSheetPage(item));
                    break;

                case MenuItemEnum.IncidentRegister:
                    // Builds the two incident tabs for the tapped site and hosts them in a
                    // TabbedViewBasePage with the customer incident-report tab type.
                    var tabbedViewPage = new TabbedViewBasePage(
                        ProvideIncidentReportFeatures(item),
                        Constants.INCIDENT_REPORT_TABBED_TITLE,
                        TabTypeEnum.IncidentReportCustomer, false);
                    Navigation.PushAsync(tabbedViewPage);
                    break;

                case MenuItemEnum.IncidentCustomerAdd:
                    var pageLoadLink = new ComplianceTemplateListPage(item, true, false);
                    Navigation.PushAsync(pageLoadLink);
                    break;
            }
        }

        List<TabbedView> ProvideIncidentReportFeatures(PositionModel position)
        {
            var tabs = new List<TabbedView> {
                new TabbedView { ContentView = new IncidentReportListPage(position), Name = Constants.INCIDENT_REPORT_TYPE_MY_REPORT },
                new TabbedView { ContentView = new SiteIncidentReportListPage(position.Id), Name = Constants.INCIDENT_REPORT_TYPE_SITE_REPORT }
            };

            // Marks the first tab, the INCIDENT_REPORT_TYPE_MY_REPORT list, as the one shown
            // first.
            tabs.FirstOrDefault().IsActive = true;

            return tabs;
        }
    }
}
