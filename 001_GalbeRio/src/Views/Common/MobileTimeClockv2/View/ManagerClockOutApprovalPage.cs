/*
 * Collects a customer signature during manager clock-out approval, reusing the view model passed
 * in from the previous page rather than creating one. The constructor marks that view model as in
 * manager approval mode, binds it, and wires Appearing and Disappearing to its IsPagePresent flag.
 * Close does nothing while the view model is busy and otherwise pops this page off the navigation
 * stack.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using GalbeRio.CustomViews;
using GalbeRio.Helpers;
using GalbeRio.Views.Common.MobileTimeClockv2.ViewModel;

namespace GalbeRio.Views.Common.MobileTimeClockv2.View
{
	public partial class ManagerClockOutApprovalPage : BaseContentPage
	{
		BaseMobileTimeClockViewModel _viewModel;
		public ManagerClockOutApprovalPage(BaseMobileTimeClockViewModel mobileTimeClockViewModel)
		{
			InitializeComponent ();

			// The flag is set on the shared instance before binding, and this page never clears
			// it, so it stays set after popping back.
			mobileTimeClockViewModel.IsManagerClockOutApproval = true;
			BindingContext = _viewModel = mobileTimeClockViewModel;

            Appearing += ManagerClockOutApprovalPage_Appearing;
			Disappearing += ManagerClockOutApprovalPage_Disappearing;
		}

		protected override void OnBindingContextChanged()
		{
			base.OnBindingContextChanged();

            _viewModel.CustomerSignatureFromStream = async () =>
            {
                // An empty pad yields null, matching the signature delegate on the force clock-out
                // page.
                if (customerSignaturePad.Points.Count() > 0)
                {
                    using (var stream = await customerSignaturePad.GetImageStreamAsync(SignaturePad.Forms.SignatureImageFormat.Png, ImageConverter.StandardImageSettings()))
                    {
                        return await ImageConverter.ReadFully(stream);
                    }
                }
                return await Task.Run(() => null as byte[]);
            };
		}

        void CloseButtonHandleTapped(object sender, EventArgs e)
        {
            Device.BeginInvokeOnMainThread(async () => {
                if (_viewModel.IsBusy)
                    return;
                await Navigation.PopAsync(true);
            });
		}

		void ManagerClockOutApprovalPage_Disappearing(object sender, EventArgs e)
		{
			_viewModel.IsPagePresent = false;
		}

		void ManagerClockOutApprovalPage_Appearing(object sender, EventArgs e)
		{
			_viewModel.IsPagePresent = true;
		}
	}
}
