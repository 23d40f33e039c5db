using System;
using Xamarin.Forms;

namespace VelraTor.Controls.Behaviors
{
    /// <summary>
    /// Checks its entry's text on every change and sets IsValid, which binds two-way by default so
    /// a view model flag follows it. Behaviors do not inherit a binding context, so this one takes
    /// its entry's.
    /// </summary>
    public abstract class ValidatorBehavior : Behavior<Entry>
    {
        public static readonly BindableProperty IsValidProperty =
            BindableProperty.Create(nameof(IsValid), typeof(bool), typeof(ValidatorBehavior), false, BindingMode.TwoWay);

        public bool IsValid
        {
            get { return (bool)GetValue(IsValidProperty); }
            set { SetValue(IsValidProperty, value); }
        }

        protected Entry Entry { get; private set; }

        protected abstract bool Check(string text);

        protected void Validate()
        {
            if (Entry != null)
            {
                IsValid = Check(Entry.Text ?? string.Empty);
            }
        }

        protected override void OnAttachedTo(Entry entry)
        {
            base.OnAttachedTo(entry);
            Entry = entry;
            BindingContext = entry.BindingContext;
            entry.BindingContextChanged += OnEntryBindingContextChanged;
            entry.TextChanged += OnEntryTextChanged;
        }

        protected override void OnDetachingFrom(Entry entry)
        {
            entry.BindingContextChanged -= OnEntryBindingContextChanged;
            entry.TextChanged -= OnEntryTextChanged;
            BindingContext = null;
            Entry = null;
            base.OnDetachingFrom(entry);
        }

        private void OnEntryBindingContextChanged(object sender, EventArgs e)
        {
            BindingContext = Entry.BindingContext;

            // The new context's flag replaced IsValid; text already there is checked again.
            if (!string.IsNullOrEmpty(Entry.Text))
            {
                Validate();
            }
        }

        private void OnEntryTextChanged(object sender, TextChangedEventArgs e)
        {
            Validate();
        }
    }
}
