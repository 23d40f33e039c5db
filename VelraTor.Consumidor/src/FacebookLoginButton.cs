/*
 * Declares a GridButton subclass that adds no members or behaviour.
 */
using VelraTor.Controls;

namespace VelraTor.Consumidor
{
    public class FacebookLoginButton : GridButton
    {
        public FacebookLoginButton()
        {
        }
    }
}
