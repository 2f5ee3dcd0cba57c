/*
 * Hosts the force clock-out flow for one scheduled shift. The constructor builds a
 * ForceClockOutViewModel and binds it, and the page gives the view model a delegate that renders
 * the signature pad as PNG bytes. Appearing and Disappearing keep the view model's IsPagePresent
 * flag in step with whether the page is shown. Close does nothing while the view model is busy;
 * otherwise it broadcasts ForceClockOutPopped and pops the modal. Submitting may first require a
 * photo, then pushes ManagerClockOutApprovalPage with the same view model instance.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using static GalbeRio.Common.Constants;
using GalbeRio.Common.DependencyService;
using GalbeRio.Common.Models;
using GalbeRio.CustomViews;
using GalbeRio.Helpers;
using GalbeRio.Views.Common.MobileTimeClockv2.ViewModel;

namespace GalbeRio.Views.Common.MobileTimeClockv2.View
{
	public partial class ForceClockOutPage: BaseContentPage
	{
		ForceClockOutViewModel _viewModel;
		public ForceClockOutPage(EmployeeScheduleShift employeeScheduleShift, bool isManagerClockOut = false)
		{
			InitializeComponent ();
			// The chained assignment sets _viewModel before BindingContext, so
			// OnBindingContextChanged, which this setter triggers, finds it non-null.
			BindingContext = _viewModel = new ForceClockOutViewModel(employeeScheduleShift, DependencyService.Get<IDialogService>(), isManagerClockOut);
			
            Appearing += ForceClockOutPage_Appearing;
			Disappearing += ForceClockOutPage_Disappearing;

			
		}

		void ForceClockOutPage_Disappearing(object sender, EventArgs e)
		{
			_viewModel.IsPagePresent = false;
		}

		void ForceClockOutPage_Appearing(object sender, EventArgs e)
		{
            _viewModel.IsPagePresent = true;
		}

		protected override void OnBindingContextChanged()
		{
			base.OnBindingContextChanged();

			_viewModel.SignatureFromStream = async () =>
			{
				// With no strokes drawn, the delegate yields null rather than an empty image.
				if (signaturePad.Points.Any())
				{
					using (var stream = await signaturePad.GetImageStreamAsync(SignaturePad.Forms.SignatureImageFormat.Png, ImageConverter.StandardImageSettings()))
					{
						return await ImageConverter.ReadFully(stream);
					}
				}
				return await Task.Run(() => null as byte[]);
			};
		}

        void CloseButtonHandleTapped(object sender, System.EventArgs e)
        {
            Device.BeginInvokeOnMainThread(async () =>
            {
                if (_viewModel.IsBusy)
                    return;

                MessagingCenter.Send<object>(this, MessagingCenterKey.ForceClockOutPopped.ToString());
                await Navigation.PopModalAsync(true);
            });
		}

        void SubmitToManagerForApprovalButtonTapped(object sender, System.EventArgs e)
        {
            Device.BeginInvokeOnMainThread(async () =>
            {
                if (_viewModel.IsBusy)
                    return;

                // Photo capture applies only when the company config enables it, and a false
                // result from CapturePhoto stops the flow before navigating.
                if(CachedData.Instance.CompanyConfig.MobilePhotoCaptureEnabled && !await _viewModel.CapturePhoto()){
                    return;
                }

                var page = new ManagerClockOutApprovalPage(_viewModel);
                await Navigation.PushAsync(page);
            });
		}
	}
}
