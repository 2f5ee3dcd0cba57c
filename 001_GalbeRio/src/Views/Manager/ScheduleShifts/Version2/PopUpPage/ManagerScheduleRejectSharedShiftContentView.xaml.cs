/*
 * A pop-up that asks for a reason before rejecting a shared shift. Reject raises
 * RejectEventHandler with the editor text, Close raises CloseEventHandler, and the host handles
 * both.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace GalbeRio.Views.Manager.ScheduleShifts.Version2.PopUpPage
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ManagerScheduleRejectSharedShiftContentView : ContentView
    {
        public EventHandler<string> RejectEventHandler;
        public EventHandler CloseEventHandler;

        public ManagerScheduleRejectSharedShiftContentView()
        {
            InitializeComponent();
        }

        private void CloseButton_Clicked(object sender, EventArgs e)
        {
            CloseEventHandler?.Invoke(null, null);
        }

        private void RejectButton_Clicked(object sender, EventArgs e)
        {
            // A null or empty reason shows the required message and raises nothing; any edit hides
            // the message again. Whitespace alone still passes.
            if(string.IsNullOrEmpty(RejectReasonEditor.Text))
            {
                ReasonRequiredLabel.IsVisible = true;

                return;
            }

            RejectEventHandler?.Invoke(null, RejectReasonEditor.Text);
        }

        private void RejectReasonEditor_TextChanged(object sender, TextChangedEventArgs e)
        {
            ReasonRequiredLabel.IsVisible = false;
        }
    }
}
