/*
 * Declares a Xamarin.Forms Entry subclass with four bindable properties, plus enums for text
 * alignment, activity indicator size and theme, and navigation pop kind. Each CLR property reads
 * and writes through its static BindableProperty, so bindings and styles change the same stored
 * value the getter returns. The three booleans default to true and alignment to Default, so an
 * entry created without settings keeps its border, underline and clear button.
 */
using Xamarin.Forms;
using GalbeRio.CustomViews;

namespace GalbeRio.CustomControls.Control
{
    /// <summary>
    /// Entry whose text alignment, border, underline and clear button the platform renderer sets.
    /// </summary>
    public class CustomEntry : Entry
    {
        public static readonly BindableProperty TextAlignmentProperty =
            BindableProperty.Create(nameof(TextAlignment), typeof(CustomEntryTextAlignment), typeof(CustomEntry), CustomEntryTextAlignment.Default);

        public static readonly BindableProperty HasBorderProperty =
            BindableProperty.Create(nameof(HasBorder), typeof(bool), typeof(CustomEntry), true);

        public static readonly BindableProperty HasUnderlineProperty =
            BindableProperty.Create(nameof(HasUnderline), typeof(bool), typeof(CustomEntry), true);

        public static readonly BindableProperty HasClearButtonVisibleProperty =
            BindableProperty.Create(nameof(HasClearButtonVisible), typeof(bool), typeof(CustomEntry), true);

        public CustomEntryTextAlignment TextAlignment
        {
            get { return (CustomEntryTextAlignment)GetValue(TextAlignmentProperty); }
            set { SetValue(TextAlignmentProperty, value); }
        }

        public bool HasBorder
        {
            get { return (bool)GetValue(HasBorderProperty); }
            set { SetValue(HasBorderProperty, value); }
        }

        public bool HasUnderline
        {
            get { return (bool)GetValue(HasUnderlineProperty); }
            set { SetValue(HasUnderlineProperty, value); }
        }

        /// <summary>
        /// Whether the platform shows a clear button in the field.
        /// </summary>
        public bool HasClearButtonVisible
        {
            get { return (bool)GetValue(HasClearButtonVisibleProperty); }
            set { SetValue(HasClearButtonVisibleProperty, value); }
        }
    }

    /// <summary>
    /// Default is pinned to 0, so default(CustomEntryTextAlignment) equals the property's default
    /// value; Right, Left and Center follow as 1, 2 and 3.
    /// </summary>
    public enum CustomEntryTextAlignment
    {
        Default = 0,
        Right,
        Left,
        Center
    }

    /// <summary>
    /// None is 0 here and in ActivityIndicatorTheme, so an unset value of either enum reads as
    /// None.
    /// </summary>
    public enum ActivityIndicatorSize 
    {
        None = 0,
        Small,
        Medium
    }

    public enum ActivityIndicatorTheme
    {
        None = 0,
        Light,
        Dark
    }

    public enum NavigationPopType {
        Pop,
        PopModal
    }
}
