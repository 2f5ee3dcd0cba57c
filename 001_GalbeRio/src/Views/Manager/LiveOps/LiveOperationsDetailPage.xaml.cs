using System;
using Xamarin.Forms;
using GalbeRio.Common.Models.LiveOperations;
using GalbeRio.CustomViews;

namespace GalbeRio.Views.Manager.LiveOps
{
    /// <summary>
    /// One shift of the live operations list: its times, clock-in and clock-out with their
    /// verification, custom IDs and status. Refresh reloads the list behind it.
    /// </summary>
    public partial class LiveOperationsDetailPage : BaseContentPage
    {
        readonly EventHandler _refreshEventHandler;

        public LiveOperationsDetailPage(MobileGPSTrackingInfo mobileGPSTrackingInfo, EventHandler refreshEventHandler)
        {
            InitializeComponent();

            Title = mobileGPSTrackingInfo?.Name;
            _refreshEventHandler = refreshEventHandler;
            BindingContext = mobileGPSTrackingInfo;
        }

        void RefreshToolbarItem_Clicked(object sender, EventArgs e)
        {
            _refreshEventHandler?.Invoke(this, EventArgs.Empty);
        }
    }
}
