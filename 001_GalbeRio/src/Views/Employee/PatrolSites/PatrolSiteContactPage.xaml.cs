using Xamarin.Forms;
using Xamarin.Forms.Xaml;

// % protected region % [Modify the import list for this file here] off begin
using GalbeRio.Client.Interfaces;
using GalbeRio.Common.DependencyService;
using GalbeRio.CustomViews;
using GalbeRio.ViewModels.PatrolSites;

// % protected region % [Modify the import list for this file here] end

namespace GalbeRio.Views.Employee.PatrolSites
{
    // % protected region % [Modify the attributes for this file here] off begin 
    public partial class PatrolSiteContactPage : BaseContentPage
    {
        // % protected region % [Modify the constructor for this file here] off begin
        public PatrolSiteContactPage(Client.Models.PatrolSites.PatrolSite patrolSite)
        {
            // InitializeComponent must run first so the XAML bindings exist before the view model
            // is assigned as binding context.
            InitializeComponent();
            var patrolSiteService = DependencyService.Get<IPatrolSiteService>();
            var dialogService = DependencyService.Get<IDialogService>();
            // The page gets its contact data only from this view model, built for the one patrol
            // site passed in; services are resolved per page instance.
            BindingContext = new PatrolSiteContactsViewModel(patrolSite, patrolSiteService, dialogService);
        }
        // % protected region % [Modify the constructor for this file here] end

      // % protected region % [Add any methods here that aren't events or overrides of events] off begin
        // % protected region % [Add any methods here that aren't events or overrides of events] end
    }
    // % protected region % [Modify any further classes or namespaces within this file here] off begin
    // % protected region % [Modify any further classes or namespaces within this file here] end
}
