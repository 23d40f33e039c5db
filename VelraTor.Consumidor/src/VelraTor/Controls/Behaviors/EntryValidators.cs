using System.Text.RegularExpressions;
using Xamarin.Forms;

namespace VelraTor.Controls.Behaviors
{
    /// <summary>
    /// Valid when the text is not blank.
    /// </summary>
    public class RequiredValidator : ValidatorBehavior
    {
        protected override bool Check(string text) => !string.IsNullOrWhiteSpace(text);
    }

    /// <summary>
    /// Valid for an e-mail address such as "ana@exemplo.com".
    /// </summary>
    public class EmailValidator : ValidatorBehavior
    {
        protected override bool Check(string text) =>
            Regex.IsMatch(text.Trim(), @"^[^@\s]+@[^@\s]+\.[^@\s]+$");
    }

    /// <summary>
    /// Valid when the text has at least MinLength characters, 6 unless set.
    /// </summary>
    public class MinLengthValidator : ValidatorBehavior
    {
        public int MinLength { get; set; } = 6;

        protected override bool Check(string text) => text.Length >= MinLength;
    }

    /// <summary>
    /// Valid when the text equals CompareTo's, as for an e-mail or password confirmation. Checked
    /// again when either entry changes.
    /// </summary>
    public class CompareValidator : ValidatorBehavior
    {
        public Entry CompareTo { get; set; }

        protected override bool Check(string text) => text == (CompareTo?.Text ?? string.Empty);

        protected override void OnAttachedTo(Entry entry)
        {
            base.OnAttachedTo(entry);
            if (CompareTo != null)
            {
                CompareTo.TextChanged += OnCompareToTextChanged;
            }
        }

        protected override void OnDetachingFrom(Entry entry)
        {
            if (CompareTo != null)
            {
                CompareTo.TextChanged -= OnCompareToTextChanged;
            }
            base.OnDetachingFrom(entry);
        }

        private void OnCompareToTextChanged(object sender, TextChangedEventArgs e)
        {
            Validate();
        }
    }
}
