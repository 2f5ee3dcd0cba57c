/*
 * Adapts the native EditText behind a CustomEditor to the editor's flags. It can hide the
 * underline background and centre the text, remove padding, and decide when the editor keeps touch
 * scrolling for itself instead of the surrounding page. The native control is kept in a field so
 * that focus and unfocus handlers can switch scrolling on and off later. DroidTouchListener does
 * the actual scrolling work.
 */
using Android.Content;
using Android.Graphics.Drawables;
using Android.Graphics;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using System.ComponentModel;
using Android.Widget;
using GalbeRio.CustomControls.Control;
using AColor = Android.Graphics.Color;
using Android.OS;

[assembly: ExportRenderer(typeof(CustomEditor), typeof(GalbeRio.Droid.CustomRenderer.CustomEditorRenderer))]
namespace GalbeRio.Droid.CustomRenderer
{
    public class CustomEditorRenderer : EditorRenderer
    {
        private EditText _nativeEditText;

        public CustomEditorRenderer ( Context context ) : base(context)
        {

        }

        protected override void OnElementChanged (ElementChangedEventArgs<Editor> e)
        {
            base.OnElementChanged(e);

            if (Control == null) return;
            var element = e.NewElement as CustomEditor;
            if (element == null) return;

            if (!element.HasUnderline)
            {
                Control.Background = new ColorDrawable(AColor.Transparent);
                Control.Gravity = GravityFlags.Center;
                Control.TextAlignment = Android.Views.TextAlignment.Center;
            }
            // Stored before the handlers are attached, because they check this field and do
            // nothing while it is null.
            _nativeEditText = Control;

            // The dynamic mode takes precedence: when both flags are set, the always-on branch is
            // skipped and scrolling is tied to focus.
            if (element.IsDynamicScrollModeAlways)
            {
                element.FocusedEventHandler += Element_OnFocused;
                element.UnfocusedEventHandler += Element_OnUnfocused;
            }
            else if (element.IsOverScrollModeAlways)
            {
                _nativeEditText.OverScrollMode = Android.Views.OverScrollMode.Always;
                _nativeEditText.SetOnTouchListener(new DroidTouchListener());
            }

            if (element.HasPadding)
            {
                Control.SetPadding(0, 0, 0, 0);
            }

            // The TypedArray must be recycled only after InitializeScrollbars has read it, so the
            // scrollbar setup comes first.
            var attributes = Control.Context.Theme.ObtainStyledAttributes(new int[] { Android.Resource.Attribute.TextAppearance });
            this.InitializeScrollbars(attributes);
            attributes.Recycle();
        }

        void Element_OnFocused (object sender, string parameter)
        {
            if (_nativeEditText == null) return;
            // While focused, the editor takes over touch scrolling from its parent.
            _nativeEditText.OverScrollMode = Android.Views.OverScrollMode.Always;
            _nativeEditText.SetOnTouchListener(new DroidTouchListener());
        }

        void Element_OnUnfocused (object sender, string parameter)
        {
            if (_nativeEditText == null) return;
            // Removing the listener on unfocus lets the parent page scroll normally again.
            _nativeEditText.OverScrollMode = Android.Views.OverScrollMode.Never;
            _nativeEditText.SetOnTouchListener(null);
        }
    }
}
