/*
 * Base page that keeps IsActivePage in step with the page's visibility and sends an App Center
 * Analytics event each time the page appears or disappears. Both events report the runtime class
 * name, so subclasses are reported under their own names.
 */
using System;
using Xamarin.Forms;
using Microsoft.AppCenter.Analytics;
using System.Collections.Generic;

namespace GalbeRio.CustomViews
{
    public class BaseContentPage : ContentPage
    {
        /// <summary>
        /// Set to true on Appearing and false on Disappearing. It stays false from construction
        /// until the first Appearing event.
        /// </summary>
        public bool IsActivePage;
        public Dictionary<string, string> Parameters = new Dictionary<string, string>();

        public BaseContentPage()
        {
            Appearing += BaseContentPage_Appearing;
            Disappearing += BaseContentPage_Disappearing;
        }

        void BaseContentPage_Disappearing(object sender, EventArgs e)
        {
            this.IsActivePage = false;
            // GetType() returns the most derived type, so a subclass page is logged under its own
            // class name.
            Analytics.TrackEvent("On-Disappear", new Dictionary<string, string> { { "Page Name", this.GetType().Name } });
        }

        void BaseContentPage_Appearing(object sender, EventArgs e)
        {
            this.IsActivePage = true;
            Analytics.TrackEvent("On-Appear", new Dictionary<string, string> { { "Page Name", this.GetType().Name } });
        }
    }
}
