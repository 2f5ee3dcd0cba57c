using System;
using GalbeRio.Common.Models.BaseUI;
using Xamarin.Forms;

namespace GalbeRio.Views.GenericView.TabbedViewBase
{
    /// <summary>
    /// The content of a tab. The tabbed host tells it when it is shown (LoadList), when the page
    /// appears or disappears and when a toolbar button is tapped; the content asks the host to
    /// change tab counts or refresh a tab.
    /// </summary>
    public class TabbedBaseContentView : ContentView
    {
        public EventHandler LoadList;
        public EventHandler OnPageAppear;
        public EventHandler OnPageDisappear;
        public EventHandler<View> PrimaryToolbarItemCallback;
        public EventHandler<View> SecondaryToolbarItemCallback;
        public EventHandler<EventDetail> TriggerUpdateTabCount;
        public EventHandler<EventDetail> TriggerUpdateTabCountMinusOne;
        public EventHandler<EventDetail> TriggerContentViewRefresh;
        public EventHandler<EventDetail> TriggerContentViewRefreshCallback;
    }
}
