using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using GalbeRio.Common.DependencyService;
using GalbeRio.ViewModels;
using Xamarin.Forms;

namespace GalbeRio.Views.GenericView.TabbedViewBase
{
    /// <summary>
    /// Holds the tabs of a tabbed page and the one shown. The page builds the tab strip when
    /// CreateTabHandler is raised, hands the tabs back through ProvideTabData, and switches tabs
    /// through ChangeViewCommand.
    /// </summary>
    public class TabbedViewBaseViewModel : BaseViewModel
    {
        readonly string _pageTitle;
        protected readonly TabTypeEnum _tabTypeEnum;
        protected readonly IDialogService _dialogService;

        TabbedView _selectedContent;

        /// <summary>
        /// Raised once, after the constructor has returned, with the tabs to build.
        /// </summary>
        public EventHandler<List<TabbedView>> CreateTabHandler;

        /// <summary>
        /// Raised whenever another tab is shown.
        /// </summary>
        public EventHandler<TabbedView> ChangeViewHandler;

        /// <summary>
        /// Raised when tabs come in after the page has appeared, so their contents still get the
        /// appear notification.
        /// </summary>
        public EventHandler OnPageAppearTriggerHandler;

        public List<TabbedView> TabbedViews { get; private set; } = new List<TabbedView>();

        public List<ContentHandler> ContentHandlers { get; } = new List<ContentHandler>();

        /// <summary>
        /// The tab shown; the page's content area binds to its ContentView.
        /// </summary>
        public TabbedView SelectedContent
        {
            get { return _selectedContent; }
            set
            {
                _selectedContent = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Shows the tapped tab; tapping the tab already shown does nothing.
        /// </summary>
        public ICommand ChangeViewCommand => new Command<TabbedView>((tabbedView) =>
        {
            if (tabbedView == null || tabbedView == SelectedContent)
            {
                return;
            }

            ChangeView(tabbedView);
        });

        public TabbedViewBaseViewModel(List<TabbedView> tabbedViews, string pageTitle, TabTypeEnum tabTypeEnum, IDialogService dialogService)
            : this(pageTitle, tabTypeEnum, dialogService)
        {
            TabbedViews = tabbedViews;

            // Queued on the main thread, so the page has attached its handlers by the time the
            // tabs are built.
            Device.BeginInvokeOnMainThread(() =>
            {
                CreateTabHandler?.Invoke(this, tabbedViews);
            });
        }

        /// <summary>
        /// For pages that load their tabs later and pass them in through ProvideTabData.
        /// </summary>
        protected TabbedViewBaseViewModel(string pageTitle, TabTypeEnum tabTypeEnum, IDialogService dialogService)
        {
            _pageTitle = pageTitle;
            _tabTypeEnum = tabTypeEnum;
            _dialogService = dialogService;
        }

        public string GetTitle()
        {
            return _pageTitle;
        }

        /// <summary>
        /// Takes the built tabs and shows the active one, or the first when none is marked active.
        /// </summary>
        public void ProvideTabData(List<TabbedView> tabbedViews)
        {
            var hasNewTabs = TabbedViews != tabbedViews;
            TabbedViews = tabbedViews;

            var activeTab = tabbedViews.FirstOrDefault(tv => tv.IsActive) ?? tabbedViews.FirstOrDefault();
            if (activeTab == null)
            {
                return;
            }

            ChangeView(activeTab);

            if (hasNewTabs)
            {
                OnPageAppearTriggerHandler?.Invoke(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Marks the tab active, shows its content and asks the content to load its list.
        /// </summary>
        void ChangeView(TabbedView tabbedView)
        {
            foreach (var tab in TabbedViews)
            {
                tab.IsActive = tab == tabbedView;
            }

            SelectedContent = tabbedView;
            ChangeViewHandler?.Invoke(this, tabbedView);
            (tabbedView.ContentView as TabbedBaseContentView)?.LoadList?.Invoke(this, EventArgs.Empty);
        }
    }
}
