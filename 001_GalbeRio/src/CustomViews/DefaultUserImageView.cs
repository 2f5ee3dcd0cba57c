using System.Linq;
using Xamarin.Forms;

namespace GalbeRio.CustomViews
{
    /// <summary>
    /// Round badge with the initials of a person or group, shown where there is no photo.
    /// </summary>
    public class DefaultUserImageView : ContentView
    {
        public DefaultUserImageView(string fullName, DefaultUserImageViewType defaultUserImageViewType)
        {
            Content = new Frame
            {
                HasShadow = false,
                Padding = 0,
                CornerRadius = 20,
                WidthRequest = 40,
                HeightRequest = 40,
                VerticalOptions = LayoutOptions.Center,
                BackgroundColor = App.BlueGreenBgColor,
                Content = new Label
                {
                    Text = GetInitials(fullName, defaultUserImageViewType),
                    TextColor = Color.White,
                    HorizontalTextAlignment = TextAlignment.Center,
                    VerticalTextAlignment = TextAlignment.Center
                }
            };
        }

        /// <summary>
        /// A person gets the first letters of the first and last words, e.g. "Jo Smith" gives
        /// "JS"; a group gets the first letter of its name.
        /// </summary>
        static string GetInitials(string fullName, DefaultUserImageViewType defaultUserImageViewType)
        {
            var words = (fullName ?? string.Empty).Split(new[] { ' ' }, System.StringSplitOptions.RemoveEmptyEntries);
            if (!words.Any())
            {
                return string.Empty;
            }

            if (defaultUserImageViewType == DefaultUserImageViewType.Group || words.Length == 1)
            {
                return words.First().Substring(0, 1).ToUpper();
            }

            return (words.First().Substring(0, 1) + words.Last().Substring(0, 1)).ToUpper();
        }
    }
}
