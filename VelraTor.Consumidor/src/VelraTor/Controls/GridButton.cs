/*
 * Makes a Grid act as a tap target for a bound command. The constructor attaches the gesture once,
 * and the two bindable properties supply what it runs.
 */
using System.Windows.Input;
using Xamarin.Forms;

namespace VelraTor.Controls
{
    /// <summary>
    /// Grid that acts as a button. CanExecute is asked only when tapped, with CommandParameter, and
    /// Execute runs only when it answers true.
    /// </summary>
    public class GridButton : Grid
    {
        public static readonly BindableProperty CommandProperty =
            BindableProperty.Create(nameof(Command), typeof(ICommand), typeof(GridButton));

        public static readonly BindableProperty CommandParameterProperty =
            BindableProperty.Create(nameof(CommandParameter), typeof(object), typeof(GridButton));

        public GridButton()
        {
            var tap = new TapGestureRecognizer();
            // The handler reads Command and CommandParameter at tap time, so bindings that are set
            // or changed after construction still take effect.
            tap.Tapped += (sender, e) =>
            {
                // A tap does nothing while no Command is bound.
                if (Command != null && Command.CanExecute(CommandParameter))
                {
                    Command.Execute(CommandParameter);
                }
            };
            GestureRecognizers.Add(tap);
        }

        public ICommand Command
        {
            get { return (ICommand)GetValue(CommandProperty); }
            set { SetValue(CommandProperty, value); }
        }

        public object CommandParameter
        {
            get { return GetValue(CommandParameterProperty); }
            set { SetValue(CommandParameterProperty, value); }
        }
    }
}
