/*
 * Renders one message sent by the current user as a right-aligned chat bubble, built either from a
 * Quickblox Message or from plain text. Both constructors store the group flag first and then call
 * CreateView, which reads that flag, so the assignment has to come before the call. CreateView
 * stacks an optional sender name, the bordered bubble and a time stamp in one column. That column
 * sits inside a row padded 70 units on the left and 20 on the right, which keeps outgoing bubbles
 * away from the left edge.
 */
using System;
using System.Net;
using Quickblox.Sdk.GeneralDataModel.Models;
using Xamarin.Forms;
using GalbeRio.Helpers;

namespace GalbeRio.CustomControls.ViewCell
{
    public class OutgoingViewCell : Xamarin.Forms.ViewCell
    {
        /// <summary>
        /// This must be set before CreateView runs, because it decides whether the sender name
        /// label is added above the bubble.
        /// </summary>
        private bool _isGroupChat;

        /// <summary>
        /// Used for messages from the chat service: the text is URL-decoded and the time comes from
        /// the message's DateSent.
        /// </summary>
        public OutgoingViewCell(Message message, bool isGroupChat)
        {
            _isGroupChat = isGroupChat;
            CreateView(message, null);
        }

        /// <summary>
        /// Used for locally typed text: the text is shown without decoding and the time shown is
        /// the current local time.
        /// </summary>
        public OutgoingViewCell(string message, bool isGroupChat)
        {
            _isGroupChat = isGroupChat;
            CreateView(null, message);
        }

        /// <summary>
        /// Only one source is expected. A non-null message takes precedence, and txtMessage is used
        /// only when message is null.
        /// </summary>
        private void CreateView(Message message, string txtMessage)
        {
            var outerLayout = new StackLayout
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                Padding = new Thickness(70, 5, 20, 5),
                Orientation = StackOrientation.Horizontal
            };

            var innerLayout = new StackLayout
            {
                HorizontalOptions = LayoutOptions.FillAndExpand
            };

            var frame = new StackLayout
            {
                Padding = new Thickness(10, 0, 10, 0),
                HorizontalOptions = LayoutOptions.End,
            };

            // In group chats the current user's name is shown 2 points below the base font size,
            // with a -5 bottom margin that pulls it close to the bubble.
            if (_isGroupChat) {
                var userLabel = new Label
                {
                    Text = App.UserName,
                    TextColor = Xamarin.Forms.Color.Black,
                    FontSize = Utils.GetFontSize() - 2,
                    FontAttributes = FontAttributes.Bold,
                    HorizontalOptions = LayoutOptions.EndAndExpand,
                    Margin = new Thickness(0, 0, 0, -5),
                };
                innerLayout.Children.Add(userLabel);
            }

            // Service text is URL-decoded, so "Hi%20there" is shown as "Hi there". Text typed
            // locally is shown as is.
            var text = message == null ? txtMessage : WebUtility.UrlDecode(message.MessageText);

            var lbl = new Label
            {
                Text = text,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                HorizontalTextAlignment = TextAlignment.End,
                VerticalTextAlignment = TextAlignment.End,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                TextColor = Device.RuntimePlatform == Device.Android ? Xamarin.Forms.Color.Black : Xamarin.Forms.Color.White,
            };

            frame.Children.Add(lbl);

            var borderFrame = new ChatMessageBorderedFrame
            {
                HorizontalOptions = LayoutOptions.End,
                HasShadow = false,
                Content = frame,
                BackgroundColor = Device.RuntimePlatform == Device.Android ? Xamarin.Forms.Color.White : Color.FromHex("#00e34d"),
                Padding = new Thickness(0,5,0,5),
            };

            innerLayout.Children.Add(borderFrame);

            var timeLabel = new Label
            {
                Text = message == null ? DateTime.Now.ToString("hh:mm tt") : Utils.FromUnixTime(message.DateSent).ToString("hh:mm tt"),
                TextColor = Xamarin.Forms.Color.Gray,
                FontSize = 8,
                HorizontalTextAlignment = TextAlignment.End,
                Margin = new Thickness(0, -5, 0, 0),
            };
            innerLayout.Children.Add(timeLabel);

            outerLayout.Children.Add(innerLayout);

            View = outerLayout;
        }
    }
}
