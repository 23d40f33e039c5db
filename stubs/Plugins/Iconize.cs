// Stand-in for the Xam.Plugin.Iconize packages (Plugin.Iconize, Plugin.Iconize.Fonts): icon names
// are kept, nothing is drawn (there is no renderer here).
using Xamarin.Forms;

namespace Plugin.Iconize
{
    public interface IIconModule { }

    public static class Iconize
    {
        public static IconizeChain With(IIconModule module) => new IconizeChain().With(module);
    }

    public class IconizeChain
    {
        public IconizeChain With(IIconModule module) => this;
    }

    /// <summary>An Image showing the icon named by Icon (for example "md-store").</summary>
    public class IconImage : Image
    {
        public static readonly BindableProperty IconProperty =
            BindableProperty.Create(nameof(Icon), typeof(string), typeof(IconImage));

        public string Icon
        {
            get => (string)GetValue(IconProperty);
            set => SetValue(IconProperty, value);
        }
    }

    public class IconTabbedPage : TabbedPage { }
}

namespace Plugin.Iconize.Fonts
{
    public class MaterialModule : IIconModule { }

    public class FontAwesomeRegularModule : IIconModule { }
}
