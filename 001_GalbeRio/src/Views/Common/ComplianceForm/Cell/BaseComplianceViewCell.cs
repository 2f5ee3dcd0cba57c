/*
 * Gives compliance form cells a common base with a shared static submission handler and a bindable
 * IsFromUpdate flag that defaults to false.
 */
using System;
using GalbeRio.CustomControls.Control;
using Xamarin.Forms;

namespace GalbeRio.Views.Common.ComplianceForm.Cell
{
    public class BaseComplianceViewCell : CustomViewCell
    {
        #region Event Handlers

        /// <summary>
        /// This is a static field, not an event, so every cell instance shares one handler and any
        /// code can assign or invoke it.
        /// </summary>
        public static EventHandler<bool> IsSubmittedEventhandler;

        #endregion Event Handlers

        #region View Binding Properties

        /// <summary>
        /// The change callback is empty, so a new value is only stored.
        /// </summary>
        public static readonly BindableProperty IsFromUpdateProperty = BindableProperty.Create(propertyName: "IsFromUpdate", returnType: typeof(bool), declaringType: typeof(BaseComplianceViewCell), defaultValue: false, defaultBindingMode: BindingMode.OneWay, propertyChanged: ((BindableObject bindable, object oldValue, object newValue) => { }));
        public bool IsFromUpdate
        {
            set { SetValue(IsFromUpdateProperty, value); }
            get { return (bool)GetValue(IsFromUpdateProperty); }
        }

        #endregion View Binding Properties
    }
}
