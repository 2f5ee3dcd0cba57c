/*
 * WebView that adds two bindable string and bool properties and keeps IsLoading in step with
 * navigation. IsLoading becomes true when a navigation starts and false when it finishes.
 */
using System;
using Xamarin.Forms;

namespace GalbeRio.CustomViews
{
	public class FileWebView : WebView
	{
		/// <summary>
		/// The binding mode is TwoWay, so changes to this property made inside the view flow back
		/// to a bound source such as a view model.
		/// </summary>
		public static readonly BindableProperty IsLoadingProperty = BindableProperty.Create("IsLoading", typeof(bool), typeof(FileWebView), default(bool), BindingMode.TwoWay);

		public static readonly BindableProperty UriProperty = BindableProperty.Create("Uri", typeof(string), typeof(FileWebView), default(string), BindingMode.TwoWay);

		public string Uri {
			get{
				return (string)GetValue (UriProperty);
			}
			set{
				SetValue (UriProperty, value);
			}
		}

		public bool IsLoading {
			get { 
				return (bool)GetValue (IsLoadingProperty);
			}
			set { 
				SetValue(IsLoadingProperty,value);
			}
		}

		public FileWebView(){
			// Both handlers are subscribed in the constructor, so every instance tracks its own
			// loading state from its first navigation.
			Navigating += FileWebView_Navigating;
			Navigated += FileWebView_Navigated;
		}

		void FileWebView_Navigated (object sender, WebNavigatedEventArgs e)
		{
			// This runs for every completed navigation.
			IsLoading = false;
		}

		void FileWebView_Navigating (object sender, WebNavigatingEventArgs e)
		{
			IsLoading = true;
		}
	}
}
