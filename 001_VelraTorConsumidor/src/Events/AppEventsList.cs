using Prism.Events;
using VelraTor.Core.Models;

namespace VelraTor.Consumidor.Events
{
    /// <summary>
    /// Prism pub-sub events. The type parameter is the payload each subscriber receives.
    /// </summary>
    public class LoginEfetuado : PubSubEvent<User> { }
    public class NomeUsuarioAlterado : PubSubEvent<string> { }
    public class FotoUsuarioAlterada : PubSubEvent<string> { }
    public class Logout : PubSubEvent<bool> { }
    public class LoginInvalido : PubSubEvent { }
    public class BottomMenuChanged : PubSubEvent<string> { }
    public class CadastroPageDestroyed : PubSubEvent { }
}
