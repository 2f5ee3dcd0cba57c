/*
 * A bordered button that marks whether a broadcast message was seen, turning the nullable Seen
 * value into one of three SeenLegendType states. SeenValueChanged runs on every change of
 * SeenProperty and calls SetSeendLegendType. On iOS that method paints the state with border and
 * background colours. On other platforms the state goes to the callback in
 * BroadcastMessageSeenLegendViewDelegate. The button is disabled on iOS.
 */
using System;
using Xamarin.Forms;

namespace GalbeRio.Views.Common.BroadcastMessages
{
    public class BroadcastMessageSeenLegendView : CustomControls.CustomButton
    {
        /// <summary>
        /// Nullable so the legend can have three states; null is the default and maps to None.
        /// </summary>
        public static BindableProperty SeenProperty =
            BindableProperty.Create(nameof(Seen), typeof(bool?), typeof(BroadcastMessageSeenLegendView),
                                     default(bool?), defaultBindingMode: BindingMode.TwoWay, propertyChanged: SeenValueChanged);

        SeenLegendType _seenLegendType;
        Action<SeenLegendType> _broadcastMessageSeenLegendViewDelegate;

        public SeenLegendType SeenLegendType
        {
            get
            {
                return _seenLegendType;
            }
            set
            {
                _seenLegendType = value;
                // Every assignment, even of an unchanged value, reports the state to the callback
                // if one is set.
                _broadcastMessageSeenLegendViewDelegate?.Invoke(SeenLegendType);
            }
        }

        public BroadcastMessageSeenLegendView()
        {
            _seenLegendType = SeenLegendType.None;
            IsEnabled = Device.RuntimePlatform != Device.iOS;
            BorderWidth = 2;
            BorderColor = Color.White;
        }

        static void SeenValueChanged(BindableObject bindable, object oldValue, object newValue)
        {
            // true gives Seen, false gives NotSeen, and null gives None.
            if (newValue != null && (bool)newValue == true)
            {
                ((BroadcastMessageSeenLegendView)bindable).SetSeendLegendType(SeenLegendType.Seen);
            }
            else if (newValue != null && (bool)newValue == false)
            {
                ((BroadcastMessageSeenLegendView)bindable).SetSeendLegendType(SeenLegendType.NotSeen);
            }
            else
            {
                ((BroadcastMessageSeenLegendView)bindable).SetSeendLegendType(SeenLegendType.None);
            }
        }

        public bool Seen
        {
            // A null value reads as false, so this getter cannot tell None from NotSeen.
            get { return ((GetValue(SeenProperty) == null) ? false : (bool)GetValue(SeenProperty)); }
            set
            {
                SetValue(SeenProperty, value);
                OnPropertyChanged(nameof(Seen));
            }
        }

        public Action<SeenLegendType> BroadcastMessageSeenLegendViewDelegate
        {
            get => _broadcastMessageSeenLegendViewDelegate;
            set
            {
                _broadcastMessageSeenLegendViewDelegate = value;
                // The current state is reported at once, so a callback set after Seen was bound
                // starts in sync.
                _broadcastMessageSeenLegendViewDelegate.Invoke(SeenLegendType);
            }
        }

        public void SetSeendLegendType(SeenLegendType e)
        {
            this.SeenLegendType = e;
            // On iOS, NotSeen is filled blue-green and Seen is a blue-green outline on a
            // transparent background. None keeps the white border.
            if (Device.RuntimePlatform == Device.iOS)
            {
                Color borderColor = Color.White;
                Color backgroundColor = Color.Transparent;
                switch (e)
                {
                    case SeenLegendType.NotSeen:
                        borderColor = App.BlueGreenBgColor;
                        backgroundColor = App.BlueGreenBgColor;
                        break;
                    case SeenLegendType.Seen:
                        borderColor = App.BlueGreenBgColor;
                        break;
                    default:
                        break;
                }

                Device.BeginInvokeOnMainThread(() =>
                {
                    BorderColor = borderColor;
                    BackgroundColor = backgroundColor;
                });
            }
            else
            {
                // Setting SeenLegendType above has already invoked the callback with e; this
                // invokes it once more with the same value.
                BroadcastMessageSeenLegendViewDelegate?.Invoke(e);
            }
        }


    }
}
