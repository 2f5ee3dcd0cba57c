/*
 * Wraps an activity indicator and a message label that show or hide together. Three bindable
 * properties drive them: `Text`, `IsBusy` and `LoadingContentTheme`. Each property-changed
 * callback writes its new value straight into the named child controls from the XAML, so the
 * view's look follows whatever is set or bound. The theme picks between the dark and light colour
 * pairs from `ColorResourceDictionary`.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using GalbeRio.Common;
using GalbeRio.UtilityClass;

namespace GalbeRio.CustomViews
{
	public partial class LoadingContentView : ContentView
	{
		/// <summary>
		/// These auto-properties are separate from the bindable properties below. Only the bindable
		/// properties run the callbacks that update the child controls.
		/// </summary>
		public string Text { get; set; }
		public bool IsBusy { get; set; }
		public LoadingContentTheme LoadingContentTheme { get; set; }


		/// <summary>
		/// The default is the generic loading message, and changes are copied into
		/// `LoadingMessageLabel`.
		/// </summary>
		public static readonly BindableProperty TextProperty = BindableProperty.Create(
			propertyName: "Text",
			returnType: typeof(string),
			declaringType: typeof(LoadingContentView),
			defaultValue: Constants.LOADING_GENERIC_MESSAGE,
            defaultBindingMode: BindingMode.TwoWay,
            propertyChanged: TitleTextPropertyChanged);

		public static readonly BindableProperty IsBusyProperty = BindableProperty.Create(
			propertyName: "IsBusy",
			returnType: typeof(bool),
			declaringType: typeof(LoadingContentView),
			defaultValue: false,
            defaultBindingMode: BindingMode.TwoWay,
            propertyChanged: IsBusyValueChanged);

		public static readonly BindableProperty LoadingContentThemeProperty = BindableProperty.Create(
			propertyName: "LoadingContentTheme",
			returnType: typeof(LoadingContentTheme),
			declaringType: typeof(LoadingContentView),
			defaultValue: LoadingContentTheme.Light,
            defaultBindingMode: BindingMode.TwoWay,
            propertyChanged: LoadingContentThemeValueChanged);


		public LoadingContentView()
		{
			InitializeComponent();
		}

		static void TitleTextPropertyChanged(BindableObject bindable, object oldValue, object newValue)
		{
			LoadingContentView loadingContentView = bindable as LoadingContentView;
			loadingContentView.LoadingMessageLabel.Text = newValue.ToString();
		}

		/// <summary>
		/// One boolean sets the spinner's running state, the spinner's visibility and the label's
		/// visibility, so all three always match. A null new value counts as not busy.
		/// </summary>
		static void IsBusyValueChanged(BindableObject bindable, object oldValue, object newValue)
		{
			LoadingContentView loadingContentView = bindable as LoadingContentView;
			var newValueBool = newValue != null && (bool)newValue;
			loadingContentView.ActivityIndicator.IsRunning = newValueBool;
			loadingContentView.ActivityIndicator.IsVisible = newValueBool;
			loadingContentView.LoadingMessageLabel.IsVisible = newValueBool;
		}

		/// <summary>
		/// The Light theme gets the dark indicator and message colours. Any other theme value gets
		/// the light ones. A new `ColorResourceDictionary` is created on each call to look up the
		/// colours.
		/// </summary>
		static void LoadingContentThemeValueChanged(BindableObject bindable, object oldValue, object newValue)
		{
            LoadingContentView loadingContentView = bindable as LoadingContentView;
            LoadingContentTheme loadingContentTheme = (LoadingContentTheme)newValue;

			var resource = new ColorResourceDictionary();
			if (loadingContentTheme == LoadingContentTheme.Light)
			{
				loadingContentView.ActivityIndicator.Color = (Color)resource[ColorResourceDictionary.ActivityIndicatorDarkColor];
				loadingContentView.LoadingMessageLabel.TextColor = (Color)resource[ColorResourceDictionary.LoadingMessageDarkColor];
			}
			else
			{
				loadingContentView.LoadingMessageLabel.TextColor = (Color)resource[ColorResourceDictionary.LoadingMessageLightColor];
				loadingContentView.ActivityIndicator.Color = (Color)resource[ColorResourceDictionary.ActivityIndicatorLightColor];
			}
		}
	}
}
