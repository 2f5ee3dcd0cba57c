using System.Linq;
using Xamarin.Forms;

namespace GalbeRio.Behaviors
{
    /// <summary>
    /// Keeps an entry to digits only: any typed or pasted text holding another character is put
    /// back to what it was before.
    /// </summary>
    public class NumericValidationBehavior : Behavior<Entry>
    {
        protected override void OnAttachedTo(Entry entry)
        {
            base.OnAttachedTo(entry);
            entry.TextChanged += OnEntryTextChanged;
        }

        protected override void OnDetachingFrom(Entry entry)
        {
            entry.TextChanged -= OnEntryTextChanged;
            base.OnDetachingFrom(entry);
        }

        void OnEntryTextChanged(object sender, TextChangedEventArgs args)
        {
            var entry = (Entry)sender;

            if (string.IsNullOrEmpty(args.NewTextValue))
                return;

            if (!args.NewTextValue.All(char.IsDigit))
            {
                entry.Text = args.OldTextValue;
            }
        }
    }
}
