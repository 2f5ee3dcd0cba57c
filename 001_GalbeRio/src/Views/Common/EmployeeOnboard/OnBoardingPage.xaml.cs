/*
 * Hosts the onboarding screen. Each constructor binds a new OnBoardingViewModel built from the
 * employee and dialog services that DependencyService resolves. The parameterless constructor
 * keeps that view model and relays its onboarding result to OnBoardingProcessCheckHandler. The
 * other constructor can add a cancel toolbar item that raises CancelHandler and then pops the
 * modal page.
 */
using System;
using Xamarin.Forms;
using GalbeRio.Client.Interfaces;
using GalbeRio.Common;
using GalbeRio.Common.DependencyService;
using GalbeRio.CustomViews;

namespace GalbeRio.Views.Common.EmployeeOnboard
{
    public partial class OnBoardingPage : BaseContentPage
    {
        readonly OnBoardingViewModel _onBoardingViewModel;
        public EventHandler CancelHandler;
        public EventHandler<bool> OnBoardingProcessCheckHandler;

        public OnBoardingPage()
        {
            InitializeComponent();
            _onBoardingViewModel = new OnBoardingViewModel(DependencyService.Get<IEmployeeService>(),
                                                           DependencyService.Get<IDialogService>());
            BindingContext = _onBoardingViewModel;
            _onBoardingViewModel.OnBoardingProcessHandler += (o, e) =>
            {
                // The sender is dropped and passed as null; only the bool result from the view
                // model is forwarded.
                OnBoardingProcessCheckHandler?.Invoke(null, e);
            };

        }
        /// <summary>
        /// A call with no arguments binds to the parameterless constructor, because C# prefers it
        /// over one whose parameters are all optional, so this constructor runs only when a bool is
        /// passed.
        /// </summary>
        public OnBoardingPage(bool hasBackButton = false)
        {
            InitializeComponent();
            if (hasBackButton)
            {
                this.ToolbarItems.Add(new ToolbarItem(Constants.ACTIONSHEETVIEW_CANCEL, null, async () =>
                {
                    // CancelHandler is invoked synchronously, so its listeners run before
                    // PopModalAsync starts.
                    CancelHandler?.Invoke(null, null);
                    await Navigation.PopModalAsync();
                }));

            }
            // This view model is not stored in _onBoardingViewModel and its
            // OnBoardingProcessHandler is not relayed, so OnBoardingProcessCheckHandler is not
            // raised for pages built here.
            BindingContext = new OnBoardingViewModel(DependencyService.Get<IEmployeeService>(),
                                                     DependencyService.Get<IDialogService>());
        }
    }
}
