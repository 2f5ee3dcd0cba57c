/*
 * Collects a password and an optional reason for approving an override. Only the password is
 * checked for presence before ApproveEventHandler is raised with both values packed in a
 * SkillNotMatchOverrideViewResponse. The host checks the password itself and calls
 * ShowPasswordDoesNotMatch when it is wrong. Typing in the password entry hides both password
 * messages again.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using GalbeRio.Client.Models;

namespace GalbeRio.Views.Manager.PublishShifts
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SkillNotMatchOverrideView : ContentView
    {
        public EventHandler<SkillNotMatchOverrideViewResponse> ApproveEventHandler;
        public EventHandler CloseEventHandler;

        public SkillNotMatchOverrideView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Hides the required message so that only one password error is visible at a time.
        /// </summary>
        public void ShowPasswordDoesNotMatch()
        {
            PasswordRequiredLabel.IsVisible = false;
            PasswordDoesNotMatchLabel.IsVisible = true;
        }

        private void ApproveButton_Clicked(object sender, EventArgs e)
        {
            string password = PasswordEntry.Text;
            string reason = ReasonEditor.Text;

            // A null or empty password stops here and raises no event, but a null reason becomes
            // an empty string below.
            if (string.IsNullOrEmpty(password))
            {
                PasswordRequiredLabel.IsVisible = true;

                return;
            }

            SkillNotMatchOverrideViewResponse response = new SkillNotMatchOverrideViewResponse
            {
                Password = password,
                Reason = reason ?? string.Empty
            };

            ApproveEventHandler?.Invoke(null, response);
        }

        private void CloseButton_Clicked(object sender, EventArgs e)
        {
            CloseEventHandler?.Invoke(null, null);
        }

        private void RejectReasonEditor_TextChanged(object sender, TextChangedEventArgs e)
        {
            ReasonRequiredLabel.IsVisible = false;
        }

        private void PasswordEntry_OnTextChanged(object sender, TextChangedEventArgs e)
        {
            PasswordRequiredLabel.IsVisible = false;
            PasswordDoesNotMatchLabel.IsVisible = false;
        }
    }
}
