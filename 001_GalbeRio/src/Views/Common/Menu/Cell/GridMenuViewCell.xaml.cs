/*
 * Provides a list cell for grid-style menu entries whose tap is passed on to a command set from
 * outside: the bindable TappedCommand holds that command, and OnTappedCommand wraps it so a tap
 * argument reaches it.
 */
using System.Windows.Input;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Xaml;

namespace GalbeRio.Views.Common.Menu.Cell
{
    [XamlCompilation(XamlCompilationOptions.Skip)]
    
    public partial class GridMenuViewCell : ViewCell
    {
        public static readonly BindableProperty TappedCommandProperty = BindableProperty.Create(nameof(TappedCommand), typeof(Command), typeof(GridMenuViewCell), null);
        public Command TappedCommand
        {
            get
            {
                return (Command)GetValue(TappedCommandProperty);
            }
            set
            {
                SetValue(TappedCommandProperty, value);
            }
        }

        public ICommand OnTappedCommand
        {
            get
            {
                // Each read builds a new Command. TappedCommand is looked up only when the tap
                // runs, so a null command makes the tap do nothing instead of throwing.
                return new Command((item) =>
                {
                    TappedCommand?.Execute(item);
                });
            }
        }

        public GridMenuViewCell()
        {
            InitializeComponent();
        }        
    }
}
