/*
 * A bindable menu entry holding an icon, a label, the name of a page to open and optional badge
 * text.
 */
using Prism.Mvvm;

namespace VelraTor.Consumidor.Models
{
    public class MenuItem : BindableBase
    {
        private string _badge;

        public string Icon { get; set; }
        public string Label { get; set; }

        public string Page { get; set; }

        /// <summary>
        /// Only Badge raises PropertyChanged, so bindings do not see Icon, Label or Page changes
        /// made after construction.
        /// </summary>
        public string Badge
        {
            get => _badge;
            set => SetProperty(ref _badge, value);
        }

        public MenuItem(string icon, string label, string page, string badge = null)
        {
            Icon = icon;
            Label = label;
            Page = page;
            Badge = badge;
        }
    }
}
