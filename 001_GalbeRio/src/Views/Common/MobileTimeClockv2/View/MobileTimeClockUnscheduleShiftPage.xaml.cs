/*
 * Runs the unscheduled shift screen. The view model is built from the presented type, the dialog
 * service and the question list. The page's Appearing and Disappearing events set and clear the
 * view model's IsPagePresent flag. The view model gets the drawn signature as PNG bytes through a
 * delegate installed by this page, and gets null when nothing was drawn.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using GalbeRio.Client.Services;
using static GalbeRio.Common.Constants;
using GalbeRio.Common.DependencyService;
using GalbeRio.Common.Models;
using GalbeRio.Common.Models.Question;
using GalbeRio.CustomControls.Control;
using GalbeRio.Helpers;
using GalbeRio.Views.Common.MobileTimeClockv2.ViewModel;
using BaseContentPage = GalbeRio.CustomViews.BaseContentPage;
using UpdateMode = Xamarin.Forms.PlatformConfiguration.iOSSpecific.UpdateMode;

namespace GalbeRio.Views.Common.MobileTimeClockv2.View
{
    public partial class MobileTimeClockUnscheduleShiftPage : BaseContentPage
    {
        private MobileTimeClockUnscheduleViewModel _viewModel;
        public MobileTimeClockUnscheduleShiftPage(TimeClockUnscheduledPresentedType presentedType, List<Question> questions)
        {
            InitializeComponent();
            // _viewModel is assigned before BindingContext, so _viewModel is already set when the
            // OnBindingContextChanged override runs.
            BindingContext = _viewModel = new MobileTimeClockUnscheduleViewModel(presentedType, Xamarin.Forms.DependencyService.Get<IDialogService>(), questions);
            Appearing += MobileTimeClockUnscheduleShiftPage_Appearing;
            Disappearing += MobileTimeClockUnscheduleShiftPage_Disappearing;
            // On iOS, WhenFinished means the picker's selection is applied only when the user
            // finishes picking, not while the wheel is still scrolling.
            SitePicker.On<Xamarin.Forms.PlatformConfiguration.iOS>().SetUpdateMode(UpdateMode.WhenFinished);
        }

        void OnQuestionConfirmTapped(object sender, EventArgs e)
        {
            Device.BeginInvokeOnMainThread(async () =>
            {
                _viewModel.IsQuestionViewShow = false;
            });
        }

        void MobileTimeClockUnscheduleShiftPage_Disappearing(object sender, EventArgs e)
        {
            _viewModel.IsPagePresent = false;
        }

        void MobileTimeClockUnscheduleShiftPage_Appearing(object sender, EventArgs e)
        {
            _viewModel.IsPagePresent = true;
        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();
            // The delegate checks the pad for any drawn points before it renders an image. With no
            // points it returns null instead of image bytes.
            _viewModel.SignatureFromStream = async delegate {

                if (signaturePadView.Points.Count() > 0)
                {
                    using (var stream = await signaturePadView.GetImageStreamAsync(SignaturePad.Forms.SignatureImageFormat.Png, ImageConverter.StandardImageSettings()))
                    {
                        return await ImageConverter.ReadFully(stream);
                    }
                }
                return null;
            };
        }
    }
}
