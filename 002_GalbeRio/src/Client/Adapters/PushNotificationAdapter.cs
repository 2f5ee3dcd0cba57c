/*
 * Declares an adapter class with only a public parameterless constructor.
 */
using Xamarin.Forms;
using GalbeRio.Common.Models;

namespace GalbeRio.Client.Adapters
{
    public class PushNotificationAdapter
    {
        public PushNotificationAdapter() { }
    }
}
