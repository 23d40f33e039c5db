// Stand-in for Prism.Forms' XAML helpers: Prism.Behaviors.EventToCommandBehavior and the
// Prism.Navigation.Xaml.NavigateTo markup extension. The package is not served here.
using System;
using System.Reflection;
using System.Threading.Tasks;
using System.Windows.Input;
using Prism.DryIoc;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

[assembly: XmlnsDefinition("http://prismlibrary.com", "Prism.Behaviors", AssemblyName = "Prism.Forms")]
[assembly: XmlnsDefinition("http://prismlibrary.com", "Prism.Navigation.Xaml", AssemblyName = "Prism.Forms")]

namespace Prism.Behaviors
{
    /// <summary>
    /// Runs Command when the element raises EventName, e.g. a ListView's ItemTapped with
    /// EventArgsParameterPath="Item". The command gets CommandParameter if set, else the value at
    /// EventArgsParameterPath in the event args, else the event args.
    /// </summary>
    public class EventToCommandBehavior : Behavior<VisualElement>
    {
        public static readonly BindableProperty EventNameProperty = BindableProperty.Create(
            nameof(EventName), typeof(string), typeof(EventToCommandBehavior),
            propertyChanged: (bindable, oldValue, newValue) => ((EventToCommandBehavior)bindable).Hook((string)oldValue, (string)newValue));

        public static readonly BindableProperty CommandProperty = BindableProperty.Create(
            nameof(Command), typeof(ICommand), typeof(EventToCommandBehavior));

        public static readonly BindableProperty CommandParameterProperty = BindableProperty.Create(
            nameof(CommandParameter), typeof(object), typeof(EventToCommandBehavior));

        public static readonly BindableProperty EventArgsParameterPathProperty = BindableProperty.Create(
            nameof(EventArgsParameterPath), typeof(string), typeof(EventToCommandBehavior));

        private VisualElement _element;
        private Delegate _handler;

        public string EventName { get => (string)GetValue(EventNameProperty); set => SetValue(EventNameProperty, value); }
        public ICommand Command { get => (ICommand)GetValue(CommandProperty); set => SetValue(CommandProperty, value); }
        public object CommandParameter { get => GetValue(CommandParameterProperty); set => SetValue(CommandParameterProperty, value); }
        public string EventArgsParameterPath { get => (string)GetValue(EventArgsParameterPathProperty); set => SetValue(EventArgsParameterPathProperty, value); }

        protected override void OnAttachedTo(VisualElement bindable)
        {
            base.OnAttachedTo(bindable);
            _element = bindable;
            // A behavior does not inherit its element's BindingContext: it follows it here.
            BindingContext = bindable.BindingContext;
            bindable.BindingContextChanged += OnElementBindingContextChanged;
            Hook(null, EventName);
        }

        protected override void OnDetachingFrom(VisualElement bindable)
        {
            Hook(EventName, null);
            bindable.BindingContextChanged -= OnElementBindingContextChanged;
            BindingContext = null;
            _element = null;
            base.OnDetachingFrom(bindable);
        }

        private void OnElementBindingContextChanged(object sender, EventArgs e) => BindingContext = _element?.BindingContext;

        private void Hook(string oldName, string newName)
        {
            if (_element == null) return;
            if (_handler != null && oldName != null)
            {
                Event(oldName).RemoveEventHandler(_element, _handler);
                _handler = null;
            }
            if (newName != null)
            {
                var info = Event(newName);
                _handler = typeof(EventToCommandBehavior).GetTypeInfo().GetDeclaredMethod(nameof(OnEvent)).CreateDelegate(info.EventHandlerType, this);
                info.AddEventHandler(_element, _handler);
            }
        }

        private EventInfo Event(string name) => _element.GetType().GetRuntimeEvent(name)
            ?? throw new ArgumentException($"{_element.GetType().Name} has no event named '{name}'.");

        private void OnEvent(object sender, EventArgs e)
        {
            var command = Command;
            if (command == null) return;

            // This stub has no EventArgsConverter. When CommandParameter is null it goes straight
            // to EventArgsParameterPath or the raw event args, whereas Prism's behavior first
            // applies a converter if one is set.
            var parameter = CommandParameter;
            if (parameter == null)
            {
                parameter = e;
                if (EventArgsParameterPath is string path)
                    foreach (var property in path.Split('.'))
                        parameter = parameter?.GetType().GetRuntimeProperty(property)?.GetValue(parameter);
            }

            if (command.CanExecute(parameter)) command.Execute(parameter);
        }
    }
}

namespace Prism.Navigation.Xaml
{
    /// <summary>
    /// {prismnav:NavigateTo 'ComentariosPage'} (or Name="..."): a command that navigates by name,
    /// relative, through the navigation service of the page the element sits on (found when it
    /// runs), so that page's view model gets OnNavigatedFrom. An INavigationParameters given as
    /// CommandParameter is passed along.
    /// </summary>
    [ContentProperty(nameof(Name))]
    public class NavigateToExtension : IMarkupExtension<ICommand>
    {
        public string Name { get; set; }

        public ICommand ProvideValue(IServiceProvider serviceProvider)
        {
            var target = (serviceProvider?.GetService(typeof(IProvideValueTarget)) as IProvideValueTarget)?.TargetObject as Element;
            return new NavigateCommand(Name, target);
        }

        object IMarkupExtension.ProvideValue(IServiceProvider serviceProvider) => ProvideValue(serviceProvider);

        private sealed class NavigateCommand : ICommand
        {
            private readonly string _name;
            private readonly Element _target;

            public NavigateCommand(string name, Element target)
            {
                _name = name;
                _target = target;
            }

            /// <summary>
            /// In this stub CanExecute always returns true and CanExecuteChanged keeps no handlers,
            /// so repeated taps can start overlapping navigations. Prism's NavigateTo reports false
            /// while a navigation is running and raises the event when that changes.
            /// </summary>
            public event EventHandler CanExecuteChanged { add { } remove { } }

            public bool CanExecute(object parameter) => true;

            public async void Execute(object parameter)
            {
                var app = Application.Current as PrismApplication
                    ?? throw new InvalidOperationException("NavigateTo needs a PrismApplication.");
                var element = _target;
                while (element != null && !(element is Page)) element = element.Parent;

                var service = app.Navigator.For(element as Page);
                await service.NavigateAsync(_name, parameter as INavigationParameters);
            }
        }
    }
}
