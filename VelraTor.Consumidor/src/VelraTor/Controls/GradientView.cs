/*
 * Carries only the three bindable values, and each platform's renderer reads them to paint the
 * gradient. Setting these properties through binding or styling is all the shared code does.
 */
using Xamarin.Forms;

namespace VelraTor.Controls
{
    /// <summary>
    /// View filled by the platform with a gradient from StartColor, at the DirectionFrom side, to
    /// EndColor.
    /// </summary>
    public class GradientView : View
    {
        public static readonly BindableProperty StartColorProperty =
            BindableProperty.Create(nameof(StartColor), typeof(Color), typeof(GradientView), Color.Default);

        public static readonly BindableProperty EndColorProperty =
            BindableProperty.Create(nameof(EndColor), typeof(Color), typeof(GradientView), Color.Default);

        /// <summary>
        /// When unset, the gradient starts from the Start side; how Center or Fill are drawn
        /// depends on the renderer.
        /// </summary>
        public static readonly BindableProperty DirectionFromProperty =
            BindableProperty.Create(nameof(DirectionFrom), typeof(LayoutAlignment), typeof(GradientView), LayoutAlignment.Start);

        /// <summary>
        /// Each accessor goes through GetValue and SetValue, so XAML bindings and styles can drive
        /// the value.
        /// </summary>
        public Color StartColor
        {
            get { return (Color)GetValue(StartColorProperty); }
            set { SetValue(StartColorProperty, value); }
        }

        public Color EndColor
        {
            get { return (Color)GetValue(EndColorProperty); }
            set { SetValue(EndColorProperty, value); }
        }

        public LayoutAlignment DirectionFrom
        {
            get { return (LayoutAlignment)GetValue(DirectionFromProperty); }
            set { SetValue(DirectionFromProperty, value); }
        }
    }
}
