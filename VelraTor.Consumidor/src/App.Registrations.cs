/*
 * Builds the app's dependency container. One logger and one HttpClient are created here and
 * shared. The client's handler puts the stored access token on each outgoing request, so any
 * service given this client calls the same base URL with the same credentials. AuthService is
 * built by hand, the other services are left for the container to construct, and each page is
 * paired with its view model for Prism navigation by name.
 */
using System;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading;
using System.Threading.Tasks;
using Prism.Ioc;
using Prism.Logging;
using VelraTor.Consumidor.ViewModels;
using VelraTor.Consumidor.Views;
using VelraTor.Core.Services;

namespace VelraTor.Consumidor
{
    public partial class App
    {
        /// <summary>
        /// Runs inside the base constructor, before OnInitialized. Config.API_URL is read here, so
        /// it must be set before App is created.
        /// </summary>
        protected override void RegisterTypes(IContainerRegistry containerRegistry)
        {
            // One logger serves both logging interfaces.
            var logger = new MyLogger();
            containerRegistry.RegisterInstance<ILoggerFacade>(logger);
            containerRegistry.RegisterInstance<ILogger>(logger);

            // One HttpClient for every service; the token is read again on each request.
            var client = new HttpClient(new AccessTokenHandler { InnerHandler = new HttpClientHandler() })
            {
                // Services send relative URIs, which keep the base's path only when the base ends
                // in a slash: a base ending in "/api/" plus "oauth/token" gives
                // ".../api/oauth/token", while without the slash the "api" segment would be
                // replaced.
                BaseAddress = new Uri(Config.API_URL)
            };
            // Registered as an instance, this same client is injected wherever an HttpClient is
            // asked for, which is how the token handler reaches the services' requests.
            containerRegistry.RegisterInstance(client);

            // Built by hand because its constructor also takes two strings the container cannot
            // supply; it gets the same client as the other services.
            containerRegistry.RegisterInstance<IAuthService>(new AuthService(client, Config.API_CLIENT_ID, Config.API_CLIENT_SECRET));
            // Registered without a lifetime, so each resolve builds a new service.
            containerRegistry.Register<IUserService, UserService>();
            containerRegistry.Register<IOfertaService, OfertaService>();
            containerRegistry.Register<IComentarioService, ComentarioService>();
            containerRegistry.Register<ICupomService, CupomService>();
            containerRegistry.Register<IEconomiaService, EconomiaService>();
            containerRegistry.Register<IEmpresaService, EmpresaService>();
            containerRegistry.Register<ISeguidorService, SeguidorService>();
            containerRegistry.Register<IUserNotificationService, UserNotificationService>();
            containerRegistry.Register<IUFService, UFService>();
            // Resolved once; every consumer gets the same instance.
            containerRegistry.RegisterSingleton<UserLocationService>();

            // Registered under the key "NavigationPage", so navigation paths using that name
            // create a WhiteNavigationPage.
            containerRegistry.RegisterForNavigation<WhiteNavigationPage>("NavigationPage");
            // Pairs the page with its view model explicitly, so navigation sets that view model as
            // the page's binding context.
            containerRegistry.RegisterForNavigation<MainMasterDetailPage, MainMasterDetailPageViewModel>();
            containerRegistry.RegisterForNavigation<HomePage, HomePageViewModel>();
            containerRegistry.RegisterForNavigation<LoginPage, LoginPageViewModel>();
            containerRegistry.RegisterForNavigation<RecuperarSenhaPage, RecuperarSenhaPageViewModel>();
            containerRegistry.RegisterForNavigation<CadastroPage, CadastroPageViewModel>();
            containerRegistry.RegisterForNavigation<CadastroPageOK, CadastroPageOKViewModel>();
            containerRegistry.RegisterForNavigation<OfertasPage, OfertasPageViewModel>();
            containerRegistry.RegisterForNavigation<OfertasFiltroPage, OfertasFiltroPageViewModel>();
            containerRegistry.RegisterForNavigation<OfertaDetailPage, OfertaDetailPageViewModel>();
            containerRegistry.RegisterForNavigation<OfertaImagesPage, OfertaImagesPageViewModel>();
            containerRegistry.RegisterForNavigation<OfertaShareDialog, OfertaShareDialogViewModel>();
            containerRegistry.RegisterForNavigation<ComentariosPage, ComentariosPageViewModel>();
            containerRegistry.RegisterForNavigation<CupomListPage, CupomListPageViewModel>();
            containerRegistry.RegisterForNavigation<CupomDetailPage, CupomDetailPageViewModel>();
            containerRegistry.RegisterForNavigation<StoreListPage, StoreListPageViewModel>();
            containerRegistry.RegisterForNavigation<StoreDetailsPage, StoreDetailsPageViewModel>();
            containerRegistry.RegisterForNavigation<MapaPage, MapaPageViewModel>();
            containerRegistry.RegisterForNavigation<NotificacoesPage, NotificacoesPageViewModel>();
            containerRegistry.RegisterForNavigation<DadosPessoaisPage, DadosPessoaisPageViewModel>();
            containerRegistry.RegisterForNavigation<EconomiaPage, EconomiaPageViewModel>();
            // These pages are their own binding context or build their view model themselves.
            containerRegistry.RegisterForNavigation<ContatoPage>();
            containerRegistry.RegisterForNavigation<SobreTabbedPage>();
            containerRegistry.RegisterForNavigation<TermosUsoPage>();
            containerRegistry.RegisterForNavigation<PrivacidadePage>();
        }

        /// <summary>
        /// Adds "Authorization: Bearer TOKEN" to each request while an access token is stored.
        /// </summary>
        private class AccessTokenHandler : DelegatingHandler
        {
            protected override Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
            {
                // Read on every send, not once, so a token stored after sign-in or cleared at
                // sign-out applies to the next request without rebuilding the client.
                string token = SettingsManager.Get(SettingsKey.AccessToken);
                // With no token stored, the request leaves without an Authorization header, for
                // example a sign-in call made before any token is saved.
                if (!string.IsNullOrEmpty(token))
                {
                    request.Headers.Authorization = new AuthenticationHeaderValue("Bearer", token);
                }

                // The inner HttpClientHandler set in RegisterTypes makes the actual network call.
                return base.SendAsync(request, cancellationToken);
            }
        }
    }
}
