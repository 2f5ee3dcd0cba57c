/*
 * A password prompt whose Approve button hands the entered text, unchecked, to whoever subscribed
 * to ApproveEventHandler, while Close raises CloseEventHandler; the host decides what follows.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace GalbeRio.Views.Manager.PublishShifts
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class OvertimeOverrideView : ContentView
    {
        public EventHandler<string> ApproveEventHandler;
        public EventHandler CloseEventHandler;

        public OvertimeOverrideView()
        {
            InitializeComponent();
        }

        private void CloseButton_Clicked(object sender, EventArgs e)
        {
            CloseEventHandler?.Invoke(null, null);
        }

        private void ApproveButton_Clicked(object sender, EventArgs e)
        {
            string password = PasswordEntry.Text;

            ApproveEventHandler?.Invoke(null, password);

            // The entry is cleared after the handler returns, so the next prompt starts blank.
            PasswordEntry.Text = string.Empty;
        }
    }
}
