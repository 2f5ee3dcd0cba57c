/*
 * Builds a page with a custom tab strip from a list of TabbedView entries, backed by a view model
 * that owns the tabs and the selected content. When the view model raises CreateTabHandler,
 * ProvideTabbedView lays out one tappable frame per tab in a single-row grid. It also wires each
 * content view's events to count updates and cross-tab refreshes, and registers one ContentHandler
 * per tab name. Tapping a frame runs ChangeViewCommand, and the resulting ChangeViewHandler
 * rebuilds the toolbar for the chosen tab. Page appear and disappear events and toolbar clicks are
 * forwarded to the content views, which are cast to TabbedBaseContentView throughout.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using GalbeRio.Common.DependencyService;
using GalbeRio.Common.Models.BaseUI;
using GalbeRio.CustomViews;
using GalbeRio.CustomControls.Control;
using GalbeRio.ViewModels;

using Xamarin.Forms;
using GalbeRio.Helpers;

namespace GalbeRio.Views.GenericView.TabbedViewBase
{
    public partial class TabbedViewBasePage : BaseContentPage
    {
        /// <summary>
        /// Image drawn behind each tab's count badge; the count label is stacked on top of it.
        /// </summary>
        private readonly string RED_DOT_IMAGE = "red_circle.png";
        /// <summary>
        /// Height request, in device-independent units, applied to every tab frame.
        /// </summary>
        private readonly int TAB_HEIGHT = 25;
        TabbedViewBaseViewModel _viewModel;
        /// <summary>
        /// Invoked with null sender and args as the page closes, both from the Close toolbar item
        /// and from the back button.
        /// </summary>
        public EventHandler ClosePageEventHandler;

        /// <summary>
        /// Components are initialized first because later steps touch XAML-named elements such as
        /// TabGrid. The view model is created before any of its handlers are attached, and
        /// hasBackButton is captured by the lambdas so every toolbar rebuild re-adds Close.
        /// </summary>
        public TabbedViewBasePage(List<TabbedView> tabbedViews, string pageTitle, TabTypeEnum tabTypeEnum, bool hasBackButton = false)
        {
            InitializeComponent();
            CheckViews(tabbedViews);




            BindingContext = _viewModel = new TabbedViewBaseViewModel(tabbedViews, pageTitle, tabTypeEnum, DependencyService.Get<IDialogService>());


            // The title comes from the view model, which received pageTitle, rather than being set
            // directly here.
            Title = _viewModel.GetTitle();
            InitializeBackButton(hasBackButton);

            // The view model hands back the tab list, and the strip is built on the page because
            // it needs page elements such as TabGrid.
            _viewModel.CreateTabHandler += (e, a) => 
            {
                ProvideTabbedView(a);
            };

            // Every view change starts from an empty toolbar holding only the optional Close item,
            // so items from the previous tab never linger. The secondary item is added to
            // ToolbarItems before the primary one.
            _viewModel.ChangeViewHandler += (object o, TabbedView tabbedView) =>
            {
                ToolbarItems.Clear();
                InitializeBackButton(hasBackButton);
                // A tab with neither toolbar item keeps only the Close button.
                if (tabbedView.PrimaryToolbarItem == null && tabbedView.SecondaryToolbarItem == null)
                {
                    ToolbarItems.Clear();
                    InitializeBackButton(hasBackButton);
                    return;
                }

                InitializeCustomToolbarButton(tabbedView.SecondaryToolbarItem?.ToolbarCustomButton,
                                                   tabbedView.SecondaryToolbarItem?.IsIconToolbarButton, false);
                InitializeCustomToolbarButton(tabbedView.PrimaryToolbarItem?.ToolbarCustomButton,
                                                   tabbedView.PrimaryToolbarItem?.IsIconToolbarButton, true);
            };

            // The same method serves real page appearance and a trigger from the view model,
            // letting the view model re-run every tab's appear callback on demand.
            _viewModel.OnPageAppearTriggerHandler += TabbedViewBasePage_Appearing;
            Appearing += TabbedViewBasePage_Appearing;
            Disappearing += TabbedViewBasePage_Disappearing;
        }

        /// <summary>
        /// Forwards disappearance to every tab's content view, not only the selected one, passing
        /// null sender and args.
        /// </summary>
        void TabbedViewBasePage_Disappearing(object sender, EventArgs e)
        {
            foreach (var tab in _viewModel.TabbedViews)
            {
                (tab.ContentView as TabbedBaseContentView).OnPageDisappear?.Invoke(null, null);
            }
        }

        /// <summary>
        /// Forwards appearance to every tab's content view, whether selected or not.
        /// </summary>
        void TabbedViewBasePage_Appearing(object sender, EventArgs e)
        {
            foreach (var tab in _viewModel.TabbedViews)
            {
                (tab.ContentView as TabbedBaseContentView).OnPageAppear?.Invoke(null, null);
            }
        }

        /// <summary>
        /// Adds a Close item at priority 0 only when requested. Its click notifies
        /// ClosePageEventHandler and then pops the modal page.
        /// </summary>
        void InitializeBackButton(bool hasBackButton)
        {
            if (hasBackButton)
            {
                var btnBack = new ToolbarItem
                {
                    Text = "Close",
                    Order = ToolbarItemOrder.Primary,
                    Priority = 0
                };
                btnBack.Clicked += OnCloseClicked;

                ToolbarItems.Add(btnBack);
            }
        }

        /// <summary>
        /// Adds one toolbar item for a label unless an item with the same non-empty text already
        /// exists. For example, if primary and secondary share the label "Save", only the secondary
        /// one appears, because it is added first, and its click goes to SecondaryToolbarClicked.
        /// For icon buttons the label doubles as the image source and is also kept as Text, which
        /// is what the duplicate check compares. A null isIconToolbarButton is treated as a text
        /// button.
        /// </summary>
        void InitializeCustomToolbarButton(string toolbarCustomButtonLabel,
                                           bool? isIconToolbarButton,
                                           bool isPrimaryItem = true)
        {
            var existingButton = ToolbarItems.Where(ti => !string.IsNullOrEmpty(ti.Text) &&
                                                          ti.Text.Equals(toolbarCustomButtonLabel)).FirstOrDefault();
            if (existingButton != null)
                return;

            var btnSecondary = new ToolbarItem
            {
                Order = ToolbarItemOrder.Primary,
                Priority = 0
            };

            if (isIconToolbarButton.HasValue && isIconToolbarButton.Value)
            {
                btnSecondary.IconImageSource = toolbarCustomButtonLabel;
                btnSecondary.Text = toolbarCustomButtonLabel;
            }
            else
            {
                btnSecondary.Text = toolbarCustomButtonLabel;
            }

            // The slot decides which click handler runs; both handlers route to the selected tab's
            // content view.
            if (isPrimaryItem)
            {
                btnSecondary.Clicked += PrimaryToolbarClicked;
            }
            else
            {
                btnSecondary.Clicked += SecondaryToolbarClicked;
            }

            ToolbarItems.Add(btnSecondary);
        }

        /// <summary>
        /// Finds the first tab whose Name matches TabCountToUpdate and sets its RequiredCount to
        /// DocumentCount. The assignment runs on the main thread because the badge label is bound
        /// to that property.
        /// </summary>
        void UpdateTabCount(EventDetail eventDetail)
        {
            var tabToRefreshCount = _viewModel.TabbedViews.Where(tv => tv.Name.Equals(eventDetail.TabCountToUpdate)).FirstOrDefault();

            Device.BeginInvokeOnMainThread(() =>
            {
                tabToRefreshCount.RequiredCount = eventDetail.DocumentCount;
            });
        }

        /// <summary>
        /// Decrements the cached request count for the named tab and awaits that before reading the
        /// count back, so the read follows the decrement. Then, on the main thread, it shows the
        /// new count and asks the tab named TabToRefresh to refresh through its registered
        /// ContentHandler. The refresh call receives a fresh EventDetail carrying only
        /// TabToRefresh.
        /// </summary>
        async Task UpdateTabCountMinusOne(EventDetail eventDetail)
        {
            var tabToRefreshCount = _viewModel.TabbedViews.Where(tv => tv.Name.Equals(eventDetail.TabCountToUpdate)).FirstOrDefault();

            await CachedData.Instance.SetPolicyDocumentRequestCountMinusOne(eventDetail.TabCountToUpdate);
            var count = await CachedData.Instance.GetInitialRequestCountByType(eventDetail.TabCountToUpdate);

            Device.BeginInvokeOnMainThread(() =>
            {
                tabToRefreshCount.RequiredCount = count;
                _viewModel.ContentHandlers.Where(ch => ch.Tabtype.Equals(eventDetail.TabToRefresh)).FirstOrDefault()?.ContentCallbackHandler?.Invoke(null, new EventDetail
                {
                    TabToRefresh = eventDetail.TabToRefresh
                });
            });
        }

        /// <summary>
        /// Builds the tab strip with one star-width column per tab in a single row, so tabs share
        /// the width equally; three tabs get a third each. For each tab it subscribes to the
        /// content view's count and refresh triggers, records a ContentHandler, and places a frame
        /// holding the name label and count badge in column counter. The list reaches
        /// ProvideTabData only after every handler and frame exists.
        /// </summary>
        void ProvideTabbedView(List<TabbedView> tabbedViews)
        {
            TabGrid.ColumnSpacing = 0;
            TabGrid.RowSpacing = 0;
            TabGrid.RowDefinitions.Add(new RowDefinition());
            var counter = 0;
            foreach (var tab in tabbedViews)
            {
                (tab.ContentView as TabbedBaseContentView).TriggerUpdateTabCount += (e, a) =>
                {
                    UpdateTabCount(a);
                };
                (tab.ContentView as TabbedBaseContentView).TriggerUpdateTabCountMinusOne += async (e, a) =>
                {
                    await UpdateTabCountMinusOne(a);
                };
                (tab.ContentView as TabbedBaseContentView).TriggerContentViewRefresh += (e, a) =>
                {
                    _viewModel.ContentHandlers.Where(ch => ch.Tabtype.Equals(a.TabToRefresh)).FirstOrDefault()?.ContentCallbackHandler?.Invoke(null, new EventDetail
                    {
                        TabToRefresh = a.TabToRefresh
                    });
                };

                // This registry is searched by tab name in the refresh paths above; Tabtype holds
                // the tab's display Name.
                _viewModel.ContentHandlers.Add(new ContentHandler { Tabtype = tab.Name, ContentCallbackHandler = (tab.ContentView as TabbedBaseContentView).TriggerContentViewRefreshCallback });
                TabGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
                // counter is both the grid column index and the position used to pick edge margins
                // and corners.
                var frame = ProvideParentFrameUI(counter, tab, tabbedViews.Count);

                StackLayout gridGenericLayout = new StackLayout
                {
                    Orientation = StackOrientation.Horizontal,
                    HorizontalOptions = LayoutOptions.Center,
                    Spacing = 0
                };

                var label = ProvideTabNameUI(tab);

                gridGenericLayout.Children.Add(label);


                var absLayout = ProvideCounterLabelUI(tab);

                gridGenericLayout.Children.Add(absLayout);
                frame.Content = gridGenericLayout;

                Grid.SetColumn(frame, counter);
                Grid.SetRow(frame, 0);
                TabGrid.Children.Add(frame);
                counter++;
            }


            _viewModel.ProvideTabData(tabbedViews);
        }

        /// <summary>
        /// Builds the count badge: a 20 by 20 AbsoluteLayout bound to the tab, holding the red dot
        /// image and the white count label. Both children use proportional bounds (0.5, 0.5, 1, 1),
        /// so each fills the layout centred, and the number is drawn over the dot because it is
        /// added second. The -7 top margin lifts the badge 7 units.
        /// </summary>
        AbsoluteLayout ProvideCounterLabelUI(TabbedView tab)
        {
            AbsoluteLayout absLayout = new AbsoluteLayout
            {
                WidthRequest = 20,
                HeightRequest = 20,
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                Margin = new Thickness(1, -7, 0, 0),
                BindingContext = tab
            };

            Image image = new Image
            {
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center,
                Source = RED_DOT_IMAGE,
            };

            Label label = new Label
            {
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center,
                FontSize = 12,
                TextColor = Color.White,
                Text = tab.RequiredCount.ToString(),
            };
            // The binding replaces the initial text and keeps it in step with RequiredCount.
            label.SetBinding(Label.TextProperty, "RequiredCount");
            // The whole badge, dot included, shows or hides according to the tab's
            // IsCounterVisible.
            absLayout.SetBinding(IsVisibleProperty, "IsCounterVisible");

            AbsoluteLayout.SetLayoutFlags(image,
                                        AbsoluteLayoutFlags.All);
            AbsoluteLayout.SetLayoutBounds(image,
                         new Rectangle(0.5, 0.5,
                                       1, 1));

            AbsoluteLayout.SetLayoutFlags(label,
                                          AbsoluteLayoutFlags.All);
            AbsoluteLayout.SetLayoutBounds(label,
                         new Rectangle(0.5, 0.5,
                                       1, 1));

            absLayout.Children.Add(image);
            absLayout.Children.Add(label);

            return absLayout;
        }

        /// <summary>
        /// Creates the name label: its text is fixed at build time, while its colour follows the
        /// tab's TextColor property.
        /// </summary>
        Label ProvideTabNameUI(TabbedView tab)
        {
            Label label = new Label
            {
                FontSize = 12,
                Text = tab.Name,
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalTextAlignment = TextAlignment.Center,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                BindingContext = tab,
                HorizontalOptions = LayoutOptions.CenterAndExpand
            };
            label.SetBinding(Label.TextColorProperty, "TextColor");
            return label;
        }

        /// <summary>
        /// Creates the tappable tab frame bound to the tab. Its background follows the tab's
        /// BackgroundColor, and a tap hands the tab to ChangeViewCommand.
        /// </summary>
        CustomFrame ProvideParentFrameUI(int counter, TabbedView tab, int tabbedViewsCount)
        {
            CustomFrame frame = new CustomFrame
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                BindingContext = tab,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                HasShadow = false,
                CornerRadius = CornerRadiusChecker(counter, tabbedViewsCount),
                Margin = MarginChecker(counter, tabbedViewsCount - 1),
                Padding = 6,
                HeightRequest = TAB_HEIGHT,
            };

            TapGestureRecognizer tapGesture = new TapGestureRecognizer();
            tapGesture.Tapped += (s, e) =>
            {
                _viewModel.ChangeViewCommand?.Execute(tab);
            };

            frame.GestureRecognizers.Add(tapGesture);
            frame.SetBinding(BackgroundColorProperty, "BackgroundColor");

            return frame;
        }

        /// <summary>
        /// Leaves a 1-unit gap between neighbouring tabs. With three tabs, tabCount is 2: tab 0
        /// gets a right margin, tab 2 a left margin and tab 1 both. A single tab matches counter 0
        /// first.
        /// </summary>
        Thickness MarginChecker(int counter, int tabCount)
        {
            if (counter == 0)
            {
                return new Thickness(0, 0, 1, 0);
            }

            if (counter == tabCount)
            {
                return new Thickness(1, 0, 0, 0);
            }
            return new Thickness(1, 0);
        }

        /// <summary>
        /// Rounds corners with radius 5. Counter 0 gets its top-left and bottom-left corners
        /// rounded, a counter equal to tabCount gets top-right and bottom-right, and any other tab
        /// stays square.
        /// </summary>
        CornerRadius CornerRadiusChecker(int counter, int tabCount)
        {
            if (counter == 0)
            {
                return new CornerRadius(5, 0, 5, 0);
            }

            if (counter == tabCount)
            {
                return new CornerRadius(0, 5, 0, 5);
            }

            return new CornerRadius(0);
        }

        public void CheckViews(List<TabbedView> tabbedViews)
        {
            if (!tabbedViews.Any())
            {
                new Exception("Empty Views");
            }
            var activeViews = tabbedViews.Where(tv => tv.IsActive).ToList();


            if (!activeViews.Any())
            {
                new Exception("Provide a view");
            }

            if (activeViews.Count > 1)
            {
                new Exception("normal");
            }
        }

        /// <summary>
        /// Passes the XAML ParentContainer to the primary callback of whichever tab the view model
        /// currently holds as selected; nothing runs if that callback is unset.
        /// </summary>
        void PrimaryToolbarClicked(object sender, EventArgs e)
        {
            (_viewModel.SelectedContent.ContentView as TabbedBaseContentView).PrimaryToolbarItemCallback?.Invoke(null, ParentContainer);
        }

        void SecondaryToolbarClicked(object sender, EventArgs e)
        {
            (_viewModel.SelectedContent.ContentView as TabbedBaseContentView).SecondaryToolbarItemCallback?.Invoke(null, ParentContainer);
        }
		
        /// <summary>
        /// Listeners are notified before the modal pop starts.
        /// </summary>
        void OnCloseClicked(object sender, EventArgs e)
        {
			ClosePageEventHandler?.Invoke(null, null);
            Navigation.PopModalAsync();
        }

        /// <summary>
        /// Notifies listeners, then keeps the default back handling by returning the base result.
        /// </summary>
        protected override bool OnBackButtonPressed()
        {
            ClosePageEventHandler?.Invoke(null, null);
            return base.OnBackButtonPressed();
        }
    }

    /// <summary>
    /// Pairs a tab name with the refresh callback of that tab's content view. Entries are added in
    /// ProvideTabbedView and found by Tabtype.
    /// </summary>
    public class ContentHandler
    {
        public string Tabtype { get; set; }
        public EventHandler<EventDetail> ContentCallbackHandler { get; set; }
    }

	/// <summary>
	/// Tab type.
	/// </summary>
	public enum TabTypeEnum
	{
		TimeSheet,
		PolicyDocument,
        IncidentReport,
        IncidentReportCustomer,
        SiteAndPatrolSiteList,
        StaffPatrols,
        WadgeAdvancement,
        SelfEmployedInvoice
	}
}
