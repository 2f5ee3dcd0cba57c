/*
 * Backs a forced-update screen with a message naming the server's application version and a
 * command that opens the store page for the running platform. The command calls
 * RedirectToAppstore, which gets the iOS or Android link held on App from GetPlatformStoreLink.
 */
using Plugin.Permissions.Abstractions;
using System;
using System.ComponentModel;
using System.Net.Http;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace GalbeRio
{
    public class ForceUpdateViewModel : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        public string Message
        {
            // Built on each read, so it shows App.ServerApplicationVersion as it is at that
            // moment.
            get
            {
                return $"Version {App.ServerApplicationVersion} is now available. \n\nPlease update your application to continue using Guardhouse.";
            }
        }
        public ForceUpdateViewModel()
        {

        }

        void RedirectToAppstore()
        {
            // Any exception from building the Uri or opening it is caught here, so the command
            // never throws outward.
            try
            {
                Device.OpenUri(new Uri(GetPlatformStoreLink()));
            }
            catch (Exception ex)
            {
            }
        }

        string GetPlatformStoreLink()
        {
            switch (Device.RuntimePlatform)
            {
                case Device.iOS:
                    return App.AppStoreApplicationLink;
                case Device.Android:
                    return App.PlayStoreApplicationLink;
                // Platforms other than iOS and Android get an empty link.
                default:
                    return "";
            }
        }

        public System.Windows.Input.ICommand CheckInformationCommand
        {
            get
            {
                // Every read of this property returns a new Command instance.
                return new Command(async () =>
                {
                    
                        RedirectToAppstore();
                    
                });
            }
        }

    }
}
