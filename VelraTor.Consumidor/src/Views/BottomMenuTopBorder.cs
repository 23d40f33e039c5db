/*
 * Draws a 3-unit fade pinned to the bottom of its parent, running from translucent light gray to
 * transparent white from the end edge.
 */
using VelraTor.Controls;

namespace VelraTor.Consumidor.Views
{
    public class BottomMenuTopBorder : GradientView
    {
        public BottomMenuTopBorder()
        {
            this.VerticalOptions = Xamarin.Forms.LayoutOptions.End;
            this.HeightRequest = 3;
            this.StartColor = Xamarin.Forms.Color.FromHex("#CCD3D3D3");
            this.EndColor = Xamarin.Forms.Color.FromHex("#00FFFFFF");
            this.DirectionFrom = Xamarin.Forms.LayoutAlignment.End;
        }
    }
}
