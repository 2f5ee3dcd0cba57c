using System;
using GalbeRio.CustomControls.Control;
using FFImageLoading.Forms;
using PCLStorage;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using GalbeRio.Common.Models;
using GalbeRio.Common.Models.BroadcastMessage;
using GalbeRio.CustomControls;
using GalbeRio.CustomViews;
using GalbeRio.Helpers;
using GalbeRio.ViewModels.BroadcastMessage;

namespace GalbeRio.Views.Common.BroadcastMessages
{
    public partial class BroadcastMessageDetailPage : BaseContentPage
    {
        BroadcastMessageDetailPageViewModel _viewModel;

        /// <summary>
        /// Same scale as the other pages, reaching down to base minus 6, so a base of 16 gives 10.
        /// </summary>
        public double ExtraExtraSmallFontSize
        {
            get
            {
                return Utils.GetFontSize() - 6;
            }
        }

        public double ExtraSmallFontSize
        {
            get
            {
                return Utils.GetFontSize() - 4;
            }
        }
        /// <summary>
        /// Gets the size of the small font.
        /// </summary>
        /// <value>The size of the small font.</value>
        public double SmallFontSize
        {
            get
            {
                return Utils.GetFontSize() - 2;
            }
        }

        /// <summary>
        /// Gets the size of the medium font.
        /// </summary>
        /// <value>The size of the medium font.</value>
        public double MediumFontSize
        {
            get
            {
                return Utils.GetFontSize();
            }
        }

        /// <summary>
        /// Gets the size of the large font.
        /// </summary>
        /// <value>The size of the large font.</value>
        public double LargeFontSize
        {
            get
            {
                return Utils.GetFontSize() + 2;
            }
        }
        /// <summary>
        /// Shows each recipient's seen and confirmed status for one sent message.
        /// </summary>
        public BroadcastMessageDetailPage(BroadcastMessageOutBox broadcastMessageOutBox)
        {
            InitializeComponent();

            BindingContext = _viewModel = new BroadcastMessageDetailPageViewModel(broadcastMessageOutBox);
            // Queued on the main thread, so the staff details are fetched after the constructor
            // returns.
            Device.BeginInvokeOnMainThread(async () =>
            {
                await _viewModel.RequestGetOutboxStaffDetails();
            });
        }
    }
}
