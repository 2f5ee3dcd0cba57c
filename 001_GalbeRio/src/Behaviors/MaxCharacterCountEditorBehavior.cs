/*
 * Caps the text length of an attached Xamarin.Forms Editor: it subscribes to TextChanged on attach
 * and unsubscribes on detach, and whenever the text grows past Max it trims trailing characters.
 */
using Xamarin.Forms;

namespace GalbeRio.Behaviors
{
    public class MaxCharacterCountEditorBehavior : Behavior<Editor>
    {
        public int Max { get; set; }

        protected override void OnAttachedTo(Editor editor)
        {
            base.OnAttachedTo(editor);
            editor.TextChanged += OnEntryTextChanged;
        }

        protected override void OnDetachingFrom(Editor editor)
        {
            editor.TextChanged -= OnEntryTextChanged;
            base.OnDetachingFrom(editor);
        }

        void OnEntryTextChanged(object sender, TextChangedEventArgs args)
        {
            Editor editor = (Editor)sender;

            if (editor == null)
                return;

            string currentText = editor.Text;

            if (currentText == null)
                return;

            if (currentText.Length > Max)
            {
                // Removes only the last character, but setting Text raises TextChanged again, so
                // longer text is trimmed one character per round; with Max 5, a pasted 8-character
                // text takes three rounds to settle at 5.
                editor.Text = currentText.Remove(currentText.Length - 1);
            }
        }
    }
}
