/*
 * Hosts a custom tab strip whose tabs follow the view model's PatrolsLandingTabs: a runsheet list
 * or a current runsheet, plus the patrol site list. ReloadTabView runs on the view model's
 * ReloadTabViews event or after a redirect. It rebuilds the TabbedView list, sets the title,
 * redraws TabGrid with one star-width column per tab, registers refresh callbacks and passes the
 * list to ProvideTabData. Tapping a tab frame executes ChangeViewCommand, and page appearing and
 * disappearing are forwarded to every tab's content view. Opening a runsheet or returning to the
 * list swaps one enum value in PatrolsLandingTabs and then reloads.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using GalbeRio.ViewModels.PatrolSites;
using GalbeRio.Views.GenericView.TabbedViewBase;
using GalbeRio.Client.Interfaces;
using GalbeRio.Views.Employee.PatrolSites;
using GalbeRio.Views.Employee.Runsheets;
using GalbeRio.Common.Models.Runsheet;
using GalbeRio.CustomViews;
using GalbeRio.CustomControls.Control;

namespace GalbeRio.Views.Employee.PatrolSites
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PatrolsLandingPage : BaseContentPage
    {
        private const string PATROLS_TAB_NAME = "Patrols";
        private const string PATROL_SITES_TAB_NAME = "Patrol Sites";
        private const string RUNSHEETS_TAB_NAME = "Runsheets";
        /// <summary>
        /// Height request for each tab frame in the strip.
        /// </summary>
        private readonly int TAB_HEIGHT = 25;
        private readonly PatrolsLandingPageViewModel _viewModel;
        /// <summary>
        /// Handed to the runsheet pages when ReloadTabView builds them. Those pages keep the
        /// delegate value current at that moment, so it must be assigned before a reload.
        /// </summary>
        public EventHandler ReloadRunsheetDetailEventHandler;

        public PatrolsLandingPage()
        {
            InitializeComponent();
            BindingContext = _viewModel = new PatrolsLandingPageViewModel(DependencyService.Get<ICompanyService>(),
                                                                         DependencyService.Get<IRunsheetService>(),
                                                                         DependencyService.Get<IEmployeeService>());
            _viewModel.ReloadTabViews += ReloadTabView;
            // The page toolbar is cleared only when the selected tab has neither a primary nor a
            // secondary toolbar item; otherwise it is left as it is here.
            _viewModel.ChangeViewHandler += (o, tabbedView) =>
            {
                if (tabbedView.PrimaryToolbarItem == null && tabbedView.SecondaryToolbarItem == null)
                        ToolbarItems.Clear();
            };
            // The view model can trigger the same appear fan-out that the page's own Appearing
            // event does.
            _viewModel.OnPageAppearTriggerHandler += TabbedViewBasePage_Appearing;
            Appearing += TabbedViewBasePage_Appearing;
            Disappearing += TabbedViewBasePage_Disappearing;

            // A single row with zero spacing; ReloadTabView adds the columns, and the 1-unit
            // margins from MarginChecker separate the tabs.
            TabGrid.ColumnSpacing = 0;
            TabGrid.RowSpacing = 0;
            TabGrid.RowDefinitions.Add(new RowDefinition());
        }

        private void TabbedViewBasePage_Disappearing(object sender, EventArgs e)
        {
            // Each tab's ContentView is cast with "as" to TabbedBaseContentView and its
            // OnPageDisappear is raised with null arguments.
            foreach (var tab in _viewModel.TabbedViews)
                (tab.ContentView as TabbedBaseContentView).OnPageDisappear?.Invoke(null, null);
        }

        private void TabbedViewBasePage_Appearing(object sender, EventArgs e)
        {
            foreach (var tab in _viewModel.TabbedViews)
                (tab.ContentView as TabbedBaseContentView).OnPageAppear?.Invoke(null, null);
        }

        private void ReloadTabView(object sender, EventArgs e)
        {
            // The rebuild creates views and changes TabGrid, so it is posted to the main thread
            // whichever thread raised the reload.
            Device.BeginInvokeOnMainThread(() =>
            {
                int counter = 0;
                var tabbedViews = new List<TabbedView>();

                // These checks fix the tab order: runsheets first, patrol sites last. The list and
                // current-runsheet tabs share the "Runsheets" name, and the redirect handlers
                // replace one with the other.
                if (_viewModel.PatrolsLandingTabs.Contains(PatrolsLandingTab.RunsheetList))
                {
                    RunsheetsLandingPage runsheetsLandingPage = new RunsheetsLandingPage();
                    runsheetsLandingPage.RedirectToRunsheetSessionDetailEventHandler = RedirectToRunsheetDetailPage;
                    runsheetsLandingPage.ReloadRunsheetSliderDetailEventHandler = ReloadRunsheetDetailEventHandler;
                    tabbedViews.Add(new TabbedView() { ContentView = runsheetsLandingPage, Name = RUNSHEETS_TAB_NAME });                    
                }

                if (_viewModel.PatrolsLandingTabs.Contains(PatrolsLandingTab.CurrentRunsheet))
                {                    
                    var runsheetsDetailPage = new RunsheetsDetailPage(_viewModel.InProgressRunsheetSession);
                    runsheetsDetailPage.SetRedirectToRunsheetListEventHandler(RedirectToRunsheetListPage);
                    runsheetsDetailPage.SetReloadRunsheetSliderDetailEventHandler(ReloadRunsheetDetailEventHandler);
                    tabbedViews.Add(new TabbedView() { ContentView = runsheetsDetailPage, Name = RUNSHEETS_TAB_NAME });
                }

                if (_viewModel.PatrolsLandingTabs.Contains(PatrolsLandingTab.PatrolSites))
                {
                    tabbedViews.Add(new TabbedView() { ContentView = new PatrolSiteListPage(), Name = PATROL_SITES_TAB_NAME });
                }

                // The first tab in that order starts active.
                tabbedViews.FirstOrDefault().IsActive = true;

                SetPageTitle();

                // Column definitions and existing TabGrid children are cleared, but
                // ContentHandlers are not, so each reload adds to them.
                TabGrid.ColumnDefinitions.Clear();
                TabGrid.Children.Clear();
                
                foreach (var tab in tabbedViews)
                {
                    // Each handler is keyed by the tab's Name and points at that content view's
                    // TriggerContentViewRefresh.
                    _viewModel.ContentHandlers.Add(new ContentHandler { Tabtype = tab.Name, ContentCallbackHandler = (tab.ContentView as TabbedBaseContentView).TriggerContentViewRefresh });

                    TabGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });

                    // The counter is both the column index and the position used for corner and
                    // margin shaping. MarginChecker receives the last index, Count - 1.
                    var parentFrame = ProvideParentFrameUI(counter, tab, tabbedViews.Count);
                    var tabText = ProvideTabNameUI(tab);                    

                    parentFrame.Content = new StackLayout { Orientation = StackOrientation.Horizontal, Spacing=0, HorizontalOptions = LayoutOptions.Center, Children = { tabText } };

                    Grid.SetColumn(parentFrame, counter);
                    Grid.SetRow(parentFrame, 0);

                    TabGrid.Children.Add(parentFrame);

                    counter++;
                }

                // The view model gets the new list only after the grid has been drawn.
                _viewModel.ProvideTabData(tabbedViews);
            });
        }

        private CustomFrame ProvideParentFrameUI(int counter, TabbedView tab, int tabbedViewsCount)
        {
            // The frame's BindingContext is the TabbedView, so the BackgroundColor binding below
            // follows that tab's state. A tap executes ChangeViewCommand with the same tab.
            var parentFrame = new CustomFrame
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                BindingContext = tab,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                HasShadow = false,
                CornerRadius = CornerRadiusChecker(counter, tabbedViewsCount),
                Margin = MarginChecker(counter, tabbedViewsCount - 1),
                Padding = 6,
                HeightRequest = TAB_HEIGHT
            };
            TapGestureRecognizer tapGestureRecognizer = new TapGestureRecognizer();
            tapGestureRecognizer.Tapped += (s, e) =>
            {
                _viewModel.ChangeViewCommand?.Execute(tab);
            };
            parentFrame.GestureRecognizers.Add(tapGestureRecognizer);
            parentFrame.SetBinding(BackgroundColorProperty, "BackgroundColor");

            return parentFrame;
        }

        private Label ProvideTabNameUI(TabbedView tab)
        {
            // TextColor is bound to the TabbedView, so the label colour changes with the tab's
            // state.
            var tabText = new Label
            {
                FontSize = 12,
                Text = tab.Name,
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalTextAlignment = TextAlignment.Center,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                BindingContext = tab,
                HorizontalOptions = LayoutOptions.CenterAndExpand
            };
            tabText.SetBinding(Label.TextColorProperty, "TextColor");
            return tabText;
        }

        /// <summary>
        /// With three tabs (tabCount 2), index 0 gets 1 on the right, index 1 gets 1 on both sides,
        /// and index 2 gets 1 on the left, so neighbours sit 2 units apart. A single tab takes the
        /// first branch.
        /// </summary>
        private Thickness MarginChecker(int counter, int tabCount)
        {
            if (counter == 0)
                return new Thickness(0, 0, 1, 0);
            else if (counter == tabCount)
                return new Thickness(1, 0, 0, 0);
            else
                return new Thickness(1, 0);
        }

        /// <summary>
        /// CornerRadius takes top-left, top-right, bottom-left and bottom-right in that order.
        /// Index 0 rounds the left corners, an index equal to tabCount rounds the right corners,
        /// and all others stay square.
        /// </summary>
        private CornerRadius CornerRadiusChecker(int counter, int tabCount)
        {
            if (counter == 0)
                return new CornerRadius(5, 0, 5, 0);
            else if (counter == tabCount)
                return new CornerRadius(0, 5, 0, 5);
            else
                return new CornerRadius(0);
        }

        /// <summary>
        /// A null or multi-entry tab list, or an empty one, gives "Patrols". A single entry gives
        /// its own name, so a list with only PatrolSites shows "Patrol Sites".
        /// </summary>
        private void SetPageTitle()
        {
            if (_viewModel.PatrolsLandingTabs == null || _viewModel.PatrolsLandingTabs.Count() > 1)
            {
                Title = PATROLS_TAB_NAME;
            }
            else if (_viewModel.PatrolsLandingTabs.Count() == 1)
            {
                var tab = _viewModel.PatrolsLandingTabs.FirstOrDefault();
                switch (tab)
                {
                    case PatrolsLandingTab.RunsheetList:
                    case PatrolsLandingTab.CurrentRunsheet:
                        Title = RUNSHEETS_TAB_NAME;
                        break;
                    case PatrolsLandingTab.PatrolSites:
                        Title = PATROL_SITES_TAB_NAME;
                        break;
                    default:
                        Title = PATROLS_TAB_NAME;
                        break;
                }
            }
            else
            {
                Title = PATROLS_TAB_NAME;
            }
        }

        private void RedirectToRunsheetDetailPage(object o, RunsheetSession runsheetSession)
        {
            // The session must be stored before ReloadTabView, because the reload constructs
            // RunsheetsDetailPage from InProgressRunsheetSession.
            _viewModel.PatrolsLandingTabs.Remove(PatrolsLandingTab.RunsheetList);
            _viewModel.PatrolsLandingTabs.Add(PatrolsLandingTab.CurrentRunsheet);
            _viewModel.InProgressRunsheetSession = runsheetSession;
            ReloadTabView(null, null);
        }

        private void RedirectToRunsheetListPage(object o, EventArgs e)
        {
            // Reverses the redirect above and clears the session, so the reload builds the
            // runsheet list tab instead of the detail page.
            _viewModel.PatrolsLandingTabs.Remove(PatrolsLandingTab.CurrentRunsheet);
            _viewModel.PatrolsLandingTabs.Add(PatrolsLandingTab.RunsheetList);
            _viewModel.InProgressRunsheetSession = null;
            ReloadTabView(null, null);
        }
    }
}
