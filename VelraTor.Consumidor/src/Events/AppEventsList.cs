/*
 * Declares the Prism event-aggregator messages exchanged between view models and pages. Each class
 * names one message, and its generic argument is the payload every subscriber receives, such as a
 * User, a name or photo string, a count, an Address or an Empresa. LoginInvalido and the two
 * page-destroyed events carry no payload.
 */
using System.Collections.Generic;
using Plugin.Geolocator.Abstractions;
using Prism.Events;
using VelraTor.Core.Models;

namespace VelraTor.Consumidor.Events
{
    public class LoginEfetuado : PubSubEvent<User> { }
    public class NomeUsuarioAlterado : PubSubEvent<string> { }
    public class FotoUsuarioAlterada : PubSubEvent<string> { }
    public class Logout : PubSubEvent<bool> { }
    public class LoginInvalido : PubSubEvent { }
    public class BottomMenuChanged : PubSubEvent<string> { }
    public class CadastroPageDestroyed : PubSubEvent { }
    public class DadosPessoaisPageDestroyed : PubSubEvent { }
    public class UserNotificationCountUpdated : PubSubEvent<int> { }
    /// <summary>
    /// A push notification's data pairs.
    /// </summary>
    public class NewUserNotification : PubSubEvent<IDictionary<string, string>> { }
    /// <summary>
    /// Null when the reverse lookup found no address.
    /// </summary>
    public class UserAddressDiscovered : PubSubEvent<Address> { }
    public class EnderecoLojaCarregado : PubSubEvent<Empresa> { }
}
