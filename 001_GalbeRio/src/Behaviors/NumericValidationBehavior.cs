using System.Linq;
using Xamarin.Forms;

namespace GalbeRio.Behaviors
{
    /// <summary>
    /// Keeps an entry to digits only: a change that brings any other character is undone.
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
            if (string.IsNullOrEmpty(args.NewTextValue))
                return;

            if (!args.NewTextValue.All(char.IsDigit))
            {
                ((Entry)sender).Text = args.OldTextValue;
            }
        }
    }
}
