/*
 * Runs the mobile time clock screen. The constructor builds the view model from the given context
 * and from services looked up in the Xamarin.Forms DependencyService, and passes the page itself
 * so the view model can navigate back through it. The Appearing and Disappearing events keep the
 * view model's IsPagePresent flag in step with the page. Button taps run on the main thread, and
 * some of them do nothing while the view model reports IsBusy. The view model gets the drawn
 * signature through a delegate that this page installs. Picking a shift is a round trip:
 * SelectShiftPage calls ShiftDidSelected, which stores the shift and pops back.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Threading.Tasks;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using GalbeRio.Common.Models;
using GalbeRio.Helpers;
using GalbeRio.Views.Common.MobileTimeClockv2.ViewModel;
using GalbeRio.Common.DependencyService;
using GalbeRio.Views.Common.MobileTimeClock;
using GalbeRio.Client.Services;
using System.Reactive.Linq;
using GalbeRio.Client.Interfaces;
using static GalbeRio.Common.Constants;
using Image = Xamarin.Forms.Image;
using Picker = Xamarin.Forms.Picker;
using BaseContentPage = GalbeRio.CustomViews.BaseContentPage;
using SignaturePad = SignaturePad.Forms.SignaturePadView;
using Editor = Xamarin.Forms.Editor;
using UpdateMode = Xamarin.Forms.PlatformConfiguration.iOSSpecific.UpdateMode;
using Entry = Xamarin.Forms.Entry;
using Rg.Plugins.Popup.Contracts;
using SignaturePad.Forms;
using ZXing.Net.Mobile.Forms;
using Stream = System.IO.Stream;


namespace GalbeRio.Views.Common.MobileTimeClockv2.View
{
    public partial class MobileTimeClockPage : BaseContentPage ,ISelectShiftPage, IMobileTimeClockNavigation
    {
        private MobileTimeClockViewModel _viewModel;
        public MobileTimeClockPage(MobileTimeClockContext mobileTimeClockContext)
        {
            InitializeComponent();
            var runSheetService = Xamarin.Forms.DependencyService.Get<IRunsheetService>();
            var patrolActivityService = Xamarin.Forms.DependencyService.Get<IPatrolActivityService>();
            var dialog = Xamarin.Forms.DependencyService.Get<IDialogService>();
            // The chained assignment sets _viewModel before BindingContext, so the
            // OnBindingContextChanged override that this triggers can already use _viewModel.
            BindingContext = _viewModel = new MobileTimeClockViewModel(mobileTimeClockContext, runSheetService, patrolActivityService, dialog, this);
            Appearing += MobileTimeClockPage_Appearing;
            Disappearing += MobileTimeClockPage_Disappearing;
            // This has to run after the view model is created, because it subscribes to the view
            // model's event.
            ProvidePoliyDocumentHandlers();
        }

        void ProvidePoliyDocumentHandlers()
        {
            policyDocumentCheckBox.CheckedEvent += (s, isChecked) =>
            { 
                // The checkbox reports its new state as a bool, and that value is copied straight
                // into the view model.
                _viewModel.HasRecognizedPolicyDocument = isChecked;
            };

            // The view model raises this with a site id. The page shows that site's required
            // documents and waits for the user to clock in from that list.
            _viewModel.ShowPolicyDocumentListEventHandler += (o, siteId) =>
            {
                Device.BeginInvokeOnMainThread(async () =>
                {
                    var page = new ShiftRequiredDocumentListPage(siteId);
                    page.ClockInHandler += async (obj, e) =>
                    {
                        // Clocking in from the document list runs the same ClockInCommand with a
                        // null parameter, then pops the list page to return here.
                        _viewModel.ClockInCommand.Execute(null);
                        await Navigation.PopAsync();
                    };
                    await Navigation.PushAsync(page);
                });
            };
        }

        void OnQuestionConfirmTapped(object sender, EventArgs e)
        {
            Device.BeginInvokeOnMainThread(async () =>
            {
                _viewModel.IsQuestionViewShow = false;
            });
        }

        void MobileTimeClockPage_Disappearing(object sender, EventArgs e)
        {
            _viewModel.IsPagePresent = false;
        }

        void MobileTimeClockPage_Appearing(object sender, EventArgs e)
        {
            _viewModel.IsPagePresent = true;
        }

        private void CloseButtonHandleTapped(object sender, EventArgs e)
        {
            Device.BeginInvokeOnMainThread(async () =>
            {
                // While an operation is running, the tap is ignored so the page stays open.
                if (_viewModel.IsBusy)
                {
                    return;
                }

                // The message goes out before the modal page is popped, with this page as the
                // sender.
                MessagingCenter.Send<object>(this, MessagingCenterKey.MobiletimeClockDetached.ToString());

                await Navigation.PopModalAsync();
            });
        }

        void SubmitToManagerForApprovalButtonTapped(object sender, EventArgs e)
        {
            Device.BeginInvokeOnMainThread(async () => 
            { 
                if(_viewModel.IsBusy)
                {
                    return;
                }

                // When the company setting requires a photo, a false result from CapturePhoto
                // stops the flow before the approval page is pushed.
                if (CachedData.Instance.CompanyConfig.MobilePhotoCaptureEnabled)
                {
                    var isPhotoCaptured = await _viewModel.CapturePhoto();

                    if (!isPhotoCaptured)
                    {
                        return;
                    }
                }


                // The approval page gets this same view model instance, so it works on the same
                // time clock state.
                await Navigation.PushAsync(new ManagerClockOutApprovalPage(_viewModel));
            });
        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();
            // The delegate returns the signature as PNG bytes. It returns null when no points have
            // been drawn, so a blank pad is never turned into an image.
            _viewModel.SignatureFromStream = async delegate {
             
                if (signaturePad.Points.Any())
                {
                    using (var stream = await signaturePad.GetImageStreamAsync(SignatureImageFormat.Png, ImageConverter.StandardImageSettings()))
                    {
                        return await ImageConverter.ReadFully(stream);
                    }
                }
                return null;
            };
        }

        public void ShiftDidSelected(EmployeeScheduleShift scheduleShift)
        {
            // SelectShiftPage calls this when a shift is tapped. The shift is stored first, then
            // the selection page is popped on the main thread.
            _viewModel.EmployeeScheduleShift = scheduleShift;
            Device.BeginInvokeOnMainThread(async () => 
            {
               await Navigation.PopAsync();
            });
        }

        public async Task NavigateToScheduleListPage(List<EmployeeScheduleShift> scheduleShifts)
        {
            // The page passes itself as the callback, so a tap on the list comes back to
            // ShiftDidSelected.
            var selectSiftPage = new SelectShiftPage(scheduleShifts, this);
            await Navigation.PushAsync(selectSiftPage);
        }

        public async Task NavigateToUnschedulePage()
        {
            // The unscheduled page is pushed onto the stack with Push as its presented type, and
            // it receives the current view model's CompanyQuestions.
            await Navigation.PushAsync(new MobileTimeClockUnscheduleShiftPage(TimeClockUnscheduledPresentedType.Push, _viewModel.CompanyQuestions));
        }

        void CustomButton_Clicked(object sender, EventArgs e)
        {
            
        }
    }
}
