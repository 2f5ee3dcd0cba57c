/*
 * Shows a tappable check box whose image is picked from the `Checked` and `IsWhiteCheckBox` values
 * and which reports each tap to an optional handler. All state is kept in bindable properties so
 * it can be set from XAML or bound two-way. Each tap goes through `CheckBoxTapped`, which flips
 * `Checked`, asks the view to re-read `CheckboxSource` and then calls `CheckedEvent`. A null
 * `Checked` is treated as unchecked throughout.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using GalbeRio.Common;

namespace GalbeRio.CustomViews
{
	public partial class BindableCheckBox : ContentView
	{
		public static BindableProperty CheckedProperty = BindableProperty.Create("Checked", typeof(bool?), typeof(BindableProperty), null, BindingMode.TwoWay);
		public static BindableProperty TextProperty = BindableProperty.Create("Text", typeof(string), typeof(BindableProperty), string.Empty, BindingMode.TwoWay);
		public static BindableProperty TextColorProperty = BindableProperty.Create("TextColor", typeof(Color), typeof(BindableProperty), Color.Black, BindingMode.TwoWay);
		public static BindableProperty CheckBoxColorProperty = BindableProperty.Create("CheckBoxColor", typeof(Color), typeof(BindableProperty), Color.Black, BindingMode.TwoWay);
		public static BindableProperty CheckedEventProperty = BindableProperty.Create("CheckedEvent", typeof(EventHandler<bool>), typeof(BindableProperty), null, BindingMode.TwoWay);
		public static BindableProperty IsWhiteCheckBoxProperty = BindableProperty.Create("IsWhiteCheckBox", typeof(bool), typeof(BindableCheckBox), false, BindingMode.TwoWay, null, IsWhiteCheckBoxValueChanged);

		/// <summary>
		/// Changes made by a binding or by XAML do not go through the CLR setter. Calling the
		/// setter here makes sure the `CheckboxSource` change is also raised, so the image switches
		/// between white and normal.
		/// </summary>
		private static void IsWhiteCheckBoxValueChanged(BindableObject bindable, object oldValue, object newValue)
		{
			var bindableCheckbox = (BindableCheckBox)bindable;
			// A null new value is read as false instead of failing on the unboxing cast.
			var newValueBool = newValue != null && (bool)newValue;
			bindableCheckbox.IsWhiteCheckBox = newValueBool;
		}


		public bool? Checked
		{
			get => (bool?)GetValue(CheckedProperty);

			set
			{
                SetValue(CheckedProperty, value);
				OnPropertyChanged(nameof(Checked));
			}
		}

		public string Text
		{
			get => (string)GetValue(TextProperty);
			set
			{
				SetValue(TextProperty, value);
				OnPropertyChanged(nameof(Text));
			}
		}
        	
		public Color TextColor
		{
			get => (Color)GetValue(TextColorProperty);
			set
			{
				SetValue(TextColorProperty, value);
				OnPropertyChanged(nameof(TextColor));
			}
		}

        public Color CheckBoxColor
        {
            get => (Color)GetValue(CheckBoxColorProperty);
            set
            {
                SetValue(CheckBoxColorProperty, value);
                OnPropertyChanged(nameof(CheckBoxColor));
            }
        }

        public bool IsWhiteCheckBox
        {
            get => (bool)GetValue(IsWhiteCheckBoxProperty);
            set
            {
                SetValue(IsWhiteCheckBoxProperty, value);
                OnPropertyChanged(nameof(IsWhiteCheckBox));
                // The image path depends on this flag, so its change is raised together with this
                // one.
                OnPropertyChanged(nameof(CheckboxSource));
            }
        }

        public EventHandler<bool> CheckedEvent
		{
			get => (EventHandler<bool>)GetValue(CheckedEventProperty);
			set
			{
				SetValue(CheckedEventProperty, value);
				OnPropertyChanged(nameof(CheckedEvent));
			}
		}

        /// <summary>
        /// Returns one of four image constants. A null `Checked` counts as unchecked, so `Checked`
        /// = null with `IsWhiteCheckBox` = true gives `PHOTO_UNCHECKED_BOX_WHITE`. The last return
        /// is reached only if none of the four checks match, and it also gives the plain unchecked
        /// image.
        /// </summary>
        public string CheckboxSource
        {
            get
            {
                if (Checked.HasValue)
                {
                    if (Checked.Value && IsWhiteCheckBox)
                    {
                        return Constants.PHOTO_CHECKED_BOX_WHITE;
                    }
                }
                if (Checked.HasValue)
                {
                    if (Checked.Value && !IsWhiteCheckBox)
                    {
                        return Constants.PHOTO_CHECKED_BOX;
                    }
                }
                if (!Checked.HasValue || !Checked.Value)
                {
                    if (IsWhiteCheckBox)
                    {
                        return Constants.PHOTO_UNCHECKED_BOX_WHITE;
                    }
                }
                if (!Checked.HasValue || !Checked.Value)
                {
                    if (!IsWhiteCheckBox)
                    {
                        return Constants.PHOTO_UNCHECKED_BOX;
                    }
                }

                return Constants.PHOTO_UNCHECKED_BOX;
            }           
        }

        public BindableCheckBox()
		{
			InitializeComponent();
		}

		/// <summary>
		/// Tap handler that toggles the state, with null going to true.
		/// </summary>
		void CheckBoxTapped(object sender, EventArgs e)
		{
			Checked = !Checked.GetValueOrDefault();
			// The `Checked` setter does not raise the `CheckboxSource` change, so it is raised
			// here for the image to refresh after a tap.
			OnPropertyChanged(nameof(CheckboxSource));
			if (CheckedEvent != null)
			{
				// The handler receives a null sender and the new checked state as a plain bool.
				CheckedEvent(null, Checked.GetValueOrDefault());
			}
		}
	}
}
