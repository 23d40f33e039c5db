/*
 * NavigationPage whose bar text color is set to white when it is built.
 */
using Xamarin.Forms;

namespace VelraTor.Consumidor
{
    public class WhiteNavigationPage : NavigationPage
    {
        public WhiteNavigationPage()
        {
            BarTextColor = Color.White;
        }
    }
}
