/*
 * Every state setter stores its field and calls UpdateState, so the background and the remove mark
 * follow changes made in code as well as by a tap. A tap first flips IsSelected, which repaints
 * the chip, and only then invokes SelectedEventHandler, so the SelectionResult carries the new
 * state. SelectedEventHandler is a public field rather than an event, so callers can assign it as
 * well as add to it.
 */
using System;
using Xamarin.Forms;

namespace GalbeRio.CustomViews
{
    /// <summary>
    /// A tappable option chip: a tap flips IsSelected and reports the option through
    /// SelectedEventHandler. The background shows the state; the remove mark shows on a selected
    /// chip when IsRemoveMarkVisible is set.
    /// </summary>
    public class SelectionContentView : ContentView
    {
        readonly Label _textLabel;
        readonly Label _removeMarkLabel;
        bool _isSelected;
        bool _isRemoveMarkVisible;
        Color _selectedBackgroundColor;
        Color _unSelectedBackgroundColor;

        public EventHandler<SelectionResult> SelectedEventHandler;

        public int SelectionId { get; set; }

        public string Text
        {
            get { return _textLabel.Text; }
            set { _textLabel.Text = value; }
        }

        public bool IsSelected
        {
            get { return _isSelected; }
            set
            {
                _isSelected = value;
                UpdateState();
            }
        }

        public bool IsRemoveMarkVisible
        {
            get { return _isRemoveMarkVisible; }
            set
            {
                _isRemoveMarkVisible = value;
                UpdateState();
            }
        }

        public Color SelectedBackgroundColor
        {
            get { return _selectedBackgroundColor; }
            set
            {
                _selectedBackgroundColor = value;
                UpdateState();
            }
        }

        public Color UnSelectedBackgroundColor
        {
            get { return _unSelectedBackgroundColor; }
            set
            {
                _unSelectedBackgroundColor = value;
                UpdateState();
            }
        }

        public SelectionContentView()
        {
            _textLabel = new Label { TextColor = Color.White, VerticalTextAlignment = TextAlignment.Center };
            _removeMarkLabel = new Label { Text = "x", TextColor = Color.White, VerticalTextAlignment = TextAlignment.Center };
            Padding = new Thickness(10, 5);
            Content = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                Children = { _textLabel, _removeMarkLabel }
            };

            var tapGestureRecognizer = new TapGestureRecognizer();
            tapGestureRecognizer.Tapped += (sender, e) =>
            {
                IsSelected = !IsSelected;
                // Text and SelectionId are read when the tap happens, so any later changes to them
                // are what gets reported.
                SelectedEventHandler?.Invoke(this, new SelectionResult(Text, SelectionId, IsSelected));
            };
            GestureRecognizers.Add(tapGestureRecognizer);
            // Called once here so the chip starts painted for the unselected state, with the mark
            // hidden, even before any colour property is set.
            UpdateState();
        }

        void UpdateState()
        {
            BackgroundColor = IsSelected ? SelectedBackgroundColor : UnSelectedBackgroundColor;
            // The mark needs both flags. Setting IsRemoveMarkVisible on an unselected chip keeps
            // the mark hidden until the chip becomes selected.
            _removeMarkLabel.IsVisible = IsSelected && IsRemoveMarkVisible;
        }
    }
}
