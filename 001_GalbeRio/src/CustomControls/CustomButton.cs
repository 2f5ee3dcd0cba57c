/*
 * A Xamarin.Forms button that adds bindable Padding, AndroidSetAllCaps and IsCustomEnabled
 * properties. On Android, changing IsCustomEnabled sets IsEnabled and turns the border and text
 * light gray when disabled. When it is enabled again, it restores the colors cached at the first
 * change.
 */
using Xamarin.Forms;

namespace GalbeRio.CustomControls
{
    public class CustomButton : Button
    {
        public Thickness Padding
        {
            get { return (Thickness)GetValue(PaddingProperty); }
            set { SetValue(PaddingProperty, value); }
        }

        /// <summary>
        /// Both stay null until the first IsCustomEnabled change on Android; after that they are
        /// never re-read from the button.
        /// </summary>
        private Color? _borderColor;
        private Color? _textColor;

        public bool IsCustomEnabled
        {
            get { return (bool)GetValue(IsCustomEnabledProperty); }
            set { SetValue(IsCustomEnabledProperty, value); }
        }

        private static void IsCustomEnabledPropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            // for Android only
            if (Device.RuntimePlatform != Device.Android)
                return;

            var button = (CustomButton)bindable;

            // Caching only once keeps a later change from storing the light gray as the original
            // color.
            if (!button._borderColor.HasValue)
                button._borderColor = button.BorderColor;

            if (!button._textColor.HasValue)
                button._textColor = button.TextColor;

            button.IsEnabled = button.IsCustomEnabled;

            if (button.IsCustomEnabled)
            {
                button.BorderColor = button._borderColor.Value;
                button.TextColor = button._textColor.Value;
            }
            else
            {
                button.BorderColor = Color.LightGray;
                button.TextColor = Color.LightGray;
            }
        }

        public bool AndroidSetAllCaps
        {
            get { return (bool)GetValue(AndroidSetAllCapsProperty); }
            set { SetValue(AndroidSetAllCapsProperty, value); }
        }

        public static BindableProperty PaddingProperty =
            BindableProperty.Create("Padding", typeof(Thickness), typeof(CustomButton), default(Thickness));

        public static BindableProperty IsCustomEnabledProperty =
            BindableProperty.Create("IsCustomEnabled", typeof(bool), typeof(CustomButton), true, propertyChanged: IsCustomEnabledPropertyChanged);

        public static BindableProperty AndroidSetAllCapsProperty =
    BindableProperty.Create("AndroidSetAllCaps", typeof(bool), typeof(CustomButton), true);

        /// <summary>
        /// Black is the text color that gets cached, unless a caller changes TextColor before
        /// toggling IsCustomEnabled.
        /// </summary>
        public CustomButton()
        {
            // default to black text
            TextColor = Color.Black;
        }

    }
}
