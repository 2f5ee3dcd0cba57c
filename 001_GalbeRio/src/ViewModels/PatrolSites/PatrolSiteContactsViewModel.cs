/*
 * Loads one patrol site's contacts through the patrol site service as soon as the view model is
 * built. It keeps only the contacts flagged visible on mobile and groups them by contact type in
 * ascending key order for the view. The constructor runs LoadContactsCommand, so PatrolSite and
 * both services must be assigned before the request reads them. IsEmptyViewVisible is derived from
 * IsBusy and the grouped list, so both the list setter and the request's finally block raise its
 * change notification. Request errors are caught and shown through the dialog service, and
 * unexpected ones are also reported to App Center Crashes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Microsoft.AppCenter.Crashes;
using Xamarin.Forms;
using GalbeRio.Client.BaseHttpClient.APIVersion2;
using GalbeRio.Client.Interfaces;
using GalbeRio.Client.Models.PatrolSites;
using GalbeRio.Common;
using GalbeRio.Common.DependencyService;
using GalbeRio.Common.Models.CommonRequest;
using GalbeRio.UtilityClass;

namespace GalbeRio.ViewModels.PatrolSites
{
    /// <summary>
    /// The contacts of one patrol site that are shown on mobile, grouped by contact type; tapping
    /// a contact offers to text or call them.
    /// </summary>
    public class PatrolSiteContactsViewModel : BaseViewModel
    {
        #region Private Fields

        readonly IPatrolSiteService _patrolSiteService;
        readonly IDialogService _dialogService;
        /// <summary>
        /// Built here rather than injected, and used only by ContactTappedCommand.
        /// </summary>
        readonly ContactActionUtility _contactActionUtility = new ContactActionUtility();

        /// <summary>
        /// Starts as an empty list so IsEmptyViewVisible can call Any() before the first load has
        /// finished.
        /// </summary>
        List<GroupedPatrolSiteContacts> _groupedPatrolSiteContacts = new List<GroupedPatrolSiteContacts>();

        #endregion

        #region Public Properties

        public PatrolSite PatrolSite { get; }

        public List<GroupedPatrolSiteContacts> GroupedPatrolSiteContacts
        {
            get => _groupedPatrolSiteContacts;
            set
            {
                _groupedPatrolSiteContacts = value;
                OnPropertyChanged(nameof(GroupedPatrolSiteContacts));
                // The empty view depends on this list, so it is re-evaluated whenever the list is
                // replaced.
                OnPropertyChanged(nameof(IsEmptyViewVisible));
            }
        }

        /// <summary>
        /// True only when not loading and no group exists; for example, a site whose contacts are
        /// all hidden on mobile yields no groups and shows the empty view.
        /// </summary>
        public bool IsEmptyViewVisible => !IsBusy && !GroupedPatrolSiteContacts.Any();

        #endregion

        #region Constructor

        public PatrolSiteContactsViewModel(PatrolSite patrolSite, IPatrolSiteService patrolSiteService, IDialogService dialogService)
        {
            PatrolSite = patrolSite;
            _patrolSiteService = patrolSiteService;
            _dialogService = dialogService;

            // Starts the load from the constructor, after the fields above are set, because the
            // request reads PatrolSite.Id and uses the dialog service.
            LoadContactsCommand.Execute(null);
        }

        #endregion

        #region ICommand Implementations

        public ICommand LoadContactsCommand => new Command(async () =>
        {
            await RequestPatrolSiteContacts();
        });

        public ICommand ContactTappedCommand => new Command<PatrolSiteContact>(async (patrolSiteContact) =>
        {
            // A null contact passes a null number on to the helper.
            await _contactActionUtility.ShowMobileNumberActionOptions(patrolSiteContact?.Mobile);
        });

        #endregion

        #region Private Methods

        async Task RequestPatrolSiteContacts()
        {
            try
            {
                IsBusy = true;

                // A null response is treated as an empty list, so the grouping below yields no
                // groups instead of throwing.
                var patrolSiteContacts = await _patrolSiteService.GetPatrolSiteContactList(PatrolSite.Id) ?? new List<PatrolSiteContact>();

                // Example: visible contacts of types 2, 1 and 2 become two groups, type 1 with one
                // contact first, then type 2 with two contacts.
                GroupedPatrolSiteContacts = patrolSiteContacts.Where(c => c.VisibleOnMobile)
                                                              .GroupBy(c => c.PatrolSiteContactType)
                                                              .OrderBy(g => g.Key)
                                                              .Select(g => new GroupedPatrolSiteContacts(g.Key, g.ToList()))
                                                              .ToList();
            }
            catch (NoInternetException)
            {
                await _dialogService.ShowNoInternetExceptionAlertView();
            }
            catch (ApiValidationException ex)
            {
                await _dialogService.ShowFailedDisplayAlertView(ex.GetFirstErrorMessage(), false);
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex, new Dictionary<string, string>
                {
                    { Constants.ANALYTICS_METHOD_KEY, nameof(PatrolSiteContactsViewModel) + "." + nameof(RequestPatrolSiteContacts) }
                });
                await _dialogService.ShowFailedDisplayAlertView(false);
            }
            finally
            {
                IsBusy = false;
                // IsEmptyViewVisible reads IsBusy, so it is raised again once busy is cleared;
                // after a failed request the list keeps its previous contents.
                OnPropertyChanged(nameof(IsEmptyViewVisible));
            }
        }

        #endregion
    }
}
