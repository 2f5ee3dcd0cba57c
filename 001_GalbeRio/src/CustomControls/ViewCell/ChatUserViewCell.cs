/*
 * Shows one chat user as a tappable row of avatar, name and check mark, and reports selection
 * changes to the owning page. The cell keeps the user and the page. Each tap flips the check mark
 * and calls the page's addedUser or removedUser with that user, while isSelected only sets the
 * starting state.
 */
using System;
using GalbeRio.Client;
using GalbeRio.Client.Chat.Models;
using GalbeRio.CustomViews;
using GalbeRio.Helpers;
using Xamarin.Forms;

namespace GalbeRio.CustomControls.ViewCell
{
    internal class ChatUserViewCell : Xamarin.Forms.ViewCell
    {
        bool isMultipleUserEnabled;
        IChatUserViewCell page;

        PersonCheckBox checkBoxImage;
        QBSelectedUser selectedUser;

        public ChatUserViewCell(IChatUserViewCell page, QBSelectedUser selectedUser, bool isSelected)
        {
            this.page = page;
            this.selectedUser = selectedUser;

            StackLayout layout = new StackLayout
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Orientation = StackOrientation.Horizontal,
                

                    Padding = new Thickness(8,8,8,8),

            };

            // The avatar is drawn from the user's full name as a person-style default image.
            DefaultUserImageView userImageView = new DefaultUserImageView(selectedUser.FullName, DefaultUserImageViewType.Person);

            Label label = new Label(){ Text = selectedUser.FullName };
            // Android uses a 16-point name and other platforms use 14. Long names are cut at the
            // end.
            label.FontSize=Device.RuntimePlatform == "Android" ? 16 : 14;
            label.HorizontalOptions = LayoutOptions.FillAndExpand;
            label.VerticalOptions = LayoutOptions.FillAndExpand;
            label.VerticalTextAlignment = TextAlignment.Center;
            label.LineBreakMode = LineBreakMode.TailTruncation;

            checkBoxImage = new PersonCheckBox("") { HorizontalOptions = LayoutOptions.End };

            if (isSelected)
            {
                checkBoxImage.check();
            }
            else
            {
                checkBoxImage.unCheck();
            }


            // The recognizer sits on the whole row, so a tap on the avatar, the name or the check
            // box all toggle the selection.
            setTapGestureRecognizer(layout);

            layout.Children.Add(userImageView);
            layout.Children.Add(label);
            layout.Children.Add(checkBoxImage);

            View = layout;
        }

        private void setTapGestureRecognizer(StackLayout layout)
        {
            var tapGestureRecognizer = new TapGestureRecognizer();
            tapGestureRecognizer.Tapped += OnTapped;
            layout.GestureRecognizers.Add(tapGestureRecognizer);
        }

        void OnTapped(object s, EventArgs e)
        {
            // Without a page the tap does nothing, and the check mark keeps its state.
            if (page == null)
            {
                return;
            }
            // The choice comes from the check box's current state, and the page is told before the
            // mark flips. The page callback and the visible mark therefore always change together.
            if (!checkBoxImage.IsChecked)
            {
                page.addedUser(selectedUser);
                checkBoxImage.check();
            }
            else
            {
                page.removedUser(selectedUser);
                checkBoxImage.unCheck();
            }
        }

    }
}
