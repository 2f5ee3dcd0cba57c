using Xamarin.Forms;

namespace GalbeRio.CustomControls.Control
{
    /// <summary>
    /// Label whose text the platform renderer underlines while IsUnderlined is set.
    /// </summary>
    public class CustomLabel : Label
    {
        public static readonly BindableProperty IsUnderlinedProperty =
            BindableProperty.Create(nameof(IsUnderlined), typeof(bool), typeof(CustomLabel), false);

        public bool IsUnderlined
        {
            get { return (bool)GetValue(IsUnderlinedProperty); }
            set { SetValue(IsUnderlinedProperty, value); }
        }
    }
}
