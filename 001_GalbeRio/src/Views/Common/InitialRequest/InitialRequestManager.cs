/*
 * Gathers the current employee's pending start-up tasks (compliance renewals, policy documents and
 * onboarding) and walks the user through them one at a time. GetInitialRequest fetches the counts
 * through GetCount, which also caches them in CachedData. It then adds a queue entry with a
 * ready-built page for each task that has work, reports the onboarding status through
 * InitialOnBoardingHandler, and calls CheckPage. CheckPage takes the first entry not yet done and
 * shows an alert for it; accepting pushes the page modally and wires its close or cancel event
 * back to CheckPage, while declining moves straight to the next entry. GetInstance lazily creates
 * one static instance, and the public constructor resolves dialog, employee and navigation
 * services from the Xamarin.Forms DependencyService.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using GalbeRio.Client.Interfaces;
using GalbeRio.Common;
using GalbeRio.Common.DependencyService;
using GalbeRio.Common.Models.InitialRequest;
using GalbeRio.CustomNavigationService;
using GalbeRio.Helpers;
using GalbeRio.Views.Common.ComplianceRenewal;
using GalbeRio.Views.Common.EmployeeOnboard;
using GalbeRio.Views.Common.PolicyDocument;
using GalbeRio.Views.GenericView.TabbedViewBase;

namespace GalbeRio.Views.Common.InitialRequest
{
    public  class InitialRequestManager
    {
        /// <summary>
        /// Set on the first GetInstance call and returned on every later call.
        /// </summary>
        private static InitialRequestManager INSTANCE;

        /// <summary>
        /// Ordered queue of tasks in the order they are added: compliance, policy documents, then
        /// onboarding. Entries are never removed, only flagged IsDone, so a second
        /// GetInitialRequest on the same instance appends its entries after the old ones.
        /// </summary>
        private List<InitialEmployeeRequest> _initialEmployeeRequests = new List<InitialEmployeeRequest>();

        private readonly IDialogService _dialogService;
        private readonly IEmployeeService _employeeService;
        private readonly INavigationService _navigationService;
        /// <summary>
        /// Raised with a null sender before any page is shown. It carries true only when the
        /// onboarding check returns a response that requires onboarding; a null response gives
        /// false.
        /// </summary>
        public EventHandler<bool> InitialOnBoardingHandler;

        public static InitialRequestManager GetInstance()
        {
            if (INSTANCE == null)
            {
                INSTANCE = new InitialRequestManager();
            }

            return INSTANCE;
        }

        public InitialRequestManager()
        {
            // Services are resolved once here, so their DependencyService registrations must exist
            // before the first instance is built.
            _dialogService = DependencyService.Get<IDialogService>();
            _employeeService = DependencyService.Get<IEmployeeService>();
            _navigationService = DependencyService.Get<INavigationService>();
        }


       
        public void GetInitialRequest()
        {
            // Pages are constructed and dialogs shown from this sequence, so the whole thing is
            // queued on the UI thread.
            Device.BeginInvokeOnMainThread(async () =>
            {
                try
                {
                    // GetCount also stores the counts in CachedData, which
                    // ProvidePolicyDocumentTabs reads back below.
                    var employeeRequests = await GetCount();

                    if (employeeRequests.RequiredComplianceCount > 0)
                    {
                        // The page is built now, but it is only pushed later if the user accepts
                        // the alert in CheckPage.
                        _initialEmployeeRequests.Add(new InitialEmployeeRequest()
                        {
                            InitialPageRequestEnum = InitialPageRequestEnum.ComplianceRenewal,
                            IsDone = false,
                            RequirementCount = employeeRequests.RequiredComplianceCount,
                            ContentPage = new ComplianceRenewalListPage(UserDefaultsManager.CurrentUserEmployeeId, true, true, true)
                        });
                    }
                    // Both a positive total and the company setting are required, so a company
                    // with policy documents disabled never gets this entry.
                    if (employeeRequests.PolicyDocumentCount.TotalCount > 0 && CachedData.Instance.CompanyConfig.EnablePolicyDocuments)
                    {
                        var tabs = await ProvidePolicyDocumentTabs();
                        _initialEmployeeRequests.Add(new InitialEmployeeRequest()
                        {
                            InitialPageRequestEnum = InitialPageRequestEnum.PolicyDocument,
                            IsDone = false,
                            RequirementCount = employeeRequests.PolicyDocumentCount.TotalCount,
                            ContentPage = new TabbedViewBasePage(tabs, "Document Library", TabTypeEnum.PolicyDocument, true)
                        });
                    }
                    // Onboarding is checked with its own call rather than the counts from
                    // GetCount, and it gets a fixed requirement count of 1.
                    var checkingOnboardingStatusResponse =  await _employeeService.CheckOnboardingStatus(UserDefaultsManager.CurrentUserCompanyId, UserDefaultsManager.CurrentUserEmployeeId);
                    InitialOnBoardingHandler?.Invoke(null, checkingOnboardingStatusResponse?.IsOnBoardingRequired ?? false);
                    if (checkingOnboardingStatusResponse != null && checkingOnboardingStatusResponse.IsOnBoardingRequired)
                    {
                        _initialEmployeeRequests.Add(new InitialEmployeeRequest()
                        {
                            InitialPageRequestEnum = InitialPageRequestEnum.OnBoarding,
                            IsDone = false,
                            RequirementCount = 1,
                            ContentPage = new OnBoardingPage(true)
                        });
                    }

                    // Starts the alert chain from the first pending entry; every further step is
                    // driven by the dialogs and page events.
                    CheckPage();

                }
                catch (Exception)
                {
                    // Any failure in fetching or building ends the run silently, and CheckPage is
                    // not reached, so entries added before the failure are not shown in this call.
                    return;
                }

            });
        }

        public async Task<EmployeeRequest> GetCount()
        {
            // The date is truncated to midnight of today, e.g. 14:35 on a given day is sent as
            // 00:00 that day. A null response becomes an empty EmployeeRequest before caching, so
            // callers always receive an object.
            var employeeRequests = await _employeeService.GetInitialEmployeeRequest(CachedData.Instance.CurrentEmployee.EmployeeID, new DateTime (DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day), CachedData.Instance.CurrentEmployee.CompanyID);
            if (employeeRequests == null)
                employeeRequests = new EmployeeRequest();
            await CachedData.Instance.SetInitialRequestCount(employeeRequests);
            return employeeRequests;
        }

        private void CheckPage()
        {
            // No pending entry ends the chain of CheckPage calls.
            var pageToOpen = _initialEmployeeRequests.Where(er => !er.IsDone).FirstOrDefault();
            if (pageToOpen == null)
            {
                return;
            }
            switch (pageToOpen.InitialPageRequestEnum)
            {
                case InitialPageRequestEnum.ComplianceRenewal:
                    // Marked done before the alert so that re-entering CheckPage from a decline or
                    // from the page's close event moves on to the next entry instead of repeating
                    // this one.
                    pageToOpen.IsDone = true;
                    // The constant's format placeholder receives the requirement count.
                    var message = string.Format(Constants.COMPLIANCE_RENEWAL_REQUEST_MESSAGE, pageToOpen.RequirementCount);
                    Device.BeginInvokeOnMainThread(async () =>
                    {
                        var result = await _dialogService.ShowDisplayAlertView($"Hi {UserDefaultsManager.CurrentUserFullName}", message,  Constants.COMPLIANCE_RENEWAL_ACCESS , Constants.COMPLIANCE_RENEWAL_CLOSE, false);
                        if (result)
                        {
                            (pageToOpen.ContentPage as ComplianceRenewalListPage).ClosePageEventHandler += delegate (object sender, EventArgs args) { CheckPage(); };
                            // When the modal page raises ClosePageEventHandler, the handler
                            // attached just above continues with the next queued task.
                            await _navigationService.PushModalAsync(pageToOpen.ContentPage);
                        }
                        else
                        {
                            CheckPage();
                        }

                    });
                    break;
                case InitialPageRequestEnum.PolicyDocument:

                    pageToOpen.IsDone = true;
                    // For a count of 3 this reads "You have 3 document/s to review/sign".
                    var policyDocumentMessage = $"You have {pageToOpen.RequirementCount} document/s to review/sign";
                    Device.BeginInvokeOnMainThread(async () =>
                    {
                        var result = await _dialogService.ShowDisplayAlertView($"Hi {UserDefaultsManager.CurrentUserFullName}", policyDocumentMessage, "Check document" , Constants.COMPLIANCE_RENEWAL_CLOSE, false);
                        if (result)
                        {
                            (pageToOpen.ContentPage as TabbedViewBasePage).ClosePageEventHandler += delegate (object sender, EventArgs args) { CheckPage(); };
                            // Closing the tabbed document page resumes the queue through the same
                            // close-event pattern as compliance.
                            await _navigationService.PushModalAsync(pageToOpen.ContentPage);
                        }
                        else
                        {
                            CheckPage();
                        }
                    });
                    break;

                case InitialPageRequestEnum.OnBoarding:
                    pageToOpen.IsDone = true;
                    
                        Device.BeginInvokeOnMainThread(async () =>
                        {
                            // The message is fixed here; no count is shown because the entry's
                            // count is always 1.
                            var result = await _dialogService.ShowDisplayAlertView($"Hi {UserDefaultsManager.CurrentUserFullName}", "You have new Onboarding request.", Constants.ALERTVIEW_PROCEED, Constants.COMPLIANCE_RENEWAL_CLOSE, false);
                            if (result)
                            {
                                (pageToOpen.ContentPage as OnBoardingPage).CancelHandler += delegate (object sender, EventArgs args) { CheckPage(); };
                                // Only the onboarding page's CancelHandler re-enters CheckPage, so
                                // the queue continues when that event is raised.
                                await _navigationService.PushModalAsync(pageToOpen.ContentPage);
                            }
                            else
                            {
                                CheckPage();
                            }                           

                        });
                    break;
            }
        }

        /// <summary>
        /// Builds Company, Customer and Site tabs in that order, each showing its own required
        /// count from the counts GetCount cached. The first of them, Company, is made the active
        /// tab.
        /// </summary>
        private async Task<List<TabbedView>> ProvidePolicyDocumentTabs()
        {
            var views = new List<TabbedView>();
            var response = await CachedData.Instance.GetInitialRequestCount();
            views.Add(new TabbedView { ContentView = new PolicyDocumentListPage("Company"), Name = "Company", IsActive = false, RequiredCount = response.PolicyDocumentCount.CompanyDocumentCount });
            views.Add(new TabbedView { ContentView = new PolicyDocumentListPage("Customer"), Name = "Customer", IsActive = false, RequiredCount = response.PolicyDocumentCount.CustomerDocumentCount });
            views.Add(new TabbedView { ContentView = new PolicyDocumentListPage("Site"), Name = "Site", IsActive = false, RequiredCount = response.PolicyDocumentCount.SiteDocumentCount });

            if (!views.Any())
            {
                return views;
            }

            var defaultView = views.FirstOrDefault();
            defaultView.IsActive = true;
            
            return views;
        }
    }
}
