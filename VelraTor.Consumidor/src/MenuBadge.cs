/*
 * Draws a small rounded badge: a Frame whose background follows the bindable FillColor and whose
 * single white label follows the bindable Text. Each property pushes changes into the visual
 * through its propertyChanged callback, so setting either from code or a binding updates what is
 * shown.
 */
using Xamarin.Forms;

namespace VelraTor.Consumidor
{
    public class MenuBadge : Frame
    {
        public static BindableProperty FillColorProperty = BindableProperty.Create(
                propertyName: "FillColor",
                returnType: typeof(Color),
                declaringType: typeof(MenuBadge),
                defaultValue: Color.Gray,
                propertyChanged: (bindable, oldValue, newValue) =>
                {
                    ((MenuBadge)bindable).BackgroundColor = (Color)newValue;
                });

        public static BindableProperty TextProperty = BindableProperty.Create(
                propertyName: "Text",
                returnType: typeof(string),
                declaringType: typeof(MenuBadge),
                propertyChanged: (bindable, oldValue, newValue) =>
                {
                    ((MenuBadge)bindable).SetText((string)newValue);
                });

        /// <summary>
        /// Created in the constructor, before any Text change can reach SetText.
        /// </summary>
        private readonly Label _label;

        public MenuBadge()
        {
            HasShadow = false;
            // Horizontal padding is 5 on iOS and 7 elsewhere, with none vertically.
            Padding = Device.RuntimePlatform == "iOS" ? new Thickness(5, 0) : new Thickness(7, 0);
            Margin = 0;
            this.CornerRadius = 7;
            // The propertyChanged callback does not run for the default value, so the default gray
            // is applied here by hand.
            BackgroundColor = this.FillColor;

            _label = new Label
            {
                Text = this.Text,
                TextColor = Color.White,
                BackgroundColor = Color.Transparent,
                FontSize = 11,
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalTextAlignment = TextAlignment.Center,
            };

            this.Content = new StackLayout
            {
                Children = { _label }
            };
        }

        private void SetText(string newValue)
        {
            _label.Text = newValue;
        }

        public Color FillColor
        {
            get { return (Color)GetValue(FillColorProperty); }
            set { SetValue(FillColorProperty, value); }
        }

        public string Text
        {
            get { return (string)GetValue(TextProperty); }
            set { SetValue(TextProperty, value); }
        }
    }
}
