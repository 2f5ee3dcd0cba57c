/*
 * Renders one received chat message as a left-aligned bubble. In group chats the sender's name
 * appears in bold above the bubble, followed by the URL-decoded text inside a colored bordered
 * frame, and then the send time. The views nest as cellWrapper, then outerlayout (name, frame,
 * time), then frame, then layout, then label.
 */
using System.Net;
using Quickblox.Sdk.GeneralDataModel.Models;
using GalbeRio.Client.Chat.Models;
using GalbeRio.CustomViews;
using GalbeRio.Helpers;
using Xamarin.Forms;


namespace GalbeRio.CustomControls.ViewCell
{
    public class IncomingViewCell : Xamarin.Forms.ViewCell
    {
		public IncomingViewCell(Message message, QBSelectedUser user, bool isGroupChat)
		{
			// The wider right padding of 70 against 20 on the left keeps incoming bubbles away
			// from the right edge.
			StackLayout cellWrapper = new StackLayout {
				HorizontalOptions = LayoutOptions.FillAndExpand,
				VerticalOptions = LayoutOptions.FillAndExpand,
				Padding = new Thickness (20, 5, 70, 5),
			};

			StackLayout outerlayout = new StackLayout {
				HorizontalOptions = LayoutOptions.FillAndExpand,
			};
		
			StackLayout layout = new StackLayout
			{
				Padding = new Thickness(10, 0, 10, 0),
				HorizontalOptions = LayoutOptions.FillAndExpand,

			};

			if(isGroupChat){
				Label nameLabel = new Label{
					Text = user.FullName,
					TextColor = Color.Black,
					FontSize = Utils.GetFontSize()-2,
					FontAttributes = FontAttributes.Bold,
					HorizontalOptions = LayoutOptions.FillAndExpand,
					Margin = new Thickness(0,0,0,-5)

				};
				outerlayout.Children.Add(nameLabel);
			}

			// A null message shows as empty text. UrlDecode turns %XX escapes and '+' back into
			// characters, so "Hi+there%21" becomes "Hi there!".
			var msg = message.MessageText == null ? "" : WebUtility.UrlDecode(message.MessageText);
			Label label = new Label
			{
				Text = msg,
                HorizontalOptions = LayoutOptions.FillAndExpand,
				HorizontalTextAlignment = TextAlignment.Start,
				VerticalTextAlignment = TextAlignment.Start,
				VerticalOptions = LayoutOptions.CenterAndExpand,
				TextColor = Device.RuntimePlatform == "Android" ? Color.White : Color.Black,
			};


			layout.Children.Add(label);


			var frame = new ChatMessageBorderedFrame
			{
				HorizontalOptions = LayoutOptions.Start,
				HasShadow = false,
				Content = layout,
				BackgroundColor = Device.RuntimePlatform == "Android" ? Color.SkyBlue : Color.LightGray,
				Padding = new Thickness(0, 5, 0, 5)
			};

			outerlayout.Children.Add(frame);


			var msgTime = new Label{
				Text = Utils.FromUnixTime(message.DateSent).ToString ("hh:mm tt"),
				TextColor = Color.Gray,
				FontSize = 8,
				Margin = new Thickness (0, -5, 0, 0),
				HorizontalTextAlignment = TextAlignment.Start,
			};

			outerlayout.Children.Add(msgTime);

			cellWrapper.Children.Add(outerlayout);

			View = cellWrapper;
		}
    }
}
