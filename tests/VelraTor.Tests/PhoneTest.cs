using System;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using VelraTor.Api;
using VelraTor.Consumidor;
using VelraTor.Core.Services;
using VelraTor.Device;
using Xamarin.Forms;
using Xunit;

namespace VelraTor.Tests
{
    /// <summary>
    /// A job test: the app started on the phone's stand-in against a fresh server stand-in
    /// (seed.json), driven as a user would. The phone stands in Curitiba, near the seeded stores,
    /// with location granted, unless a test says otherwise.
    /// </summary>
    public abstract class PhoneTest : IAsyncLifetime
    {
        protected const string Demo = "demo@mellanex.example";
        protected const string DemoSenha = "demo1234";

        protected ApiServer Server { get; private set; }
        protected Phone Phone { get; private set; }

        public async Task InitializeAsync()
        {
            Server = await ApiServer.StartAsync();
            Environment.SetEnvironmentVariable("DEVICE_LOCATION", "-25.4284,-49.2733");
            Environment.SetEnvironmentVariable("DEVICE_ADDRESS", "Curitiba;Paraná");
            Environment.SetEnvironmentVariable("DEVICE_PERMISSION", null);
            Environment.SetEnvironmentVariable("DEVICE_PHOTO", null);
        }

        public async Task DisposeAsync()
        {
            Phone?.Do("quit");
            await Server.DisposeAsync();
        }

        /// <summary>
        /// Starts the app signed out, or (email given) with that user's token stored, as after an
        /// earlier sign-in.
        /// </summary>
        protected Phone Abrir(string email = null, Action antes = null)
        {
            var token = email == null ? null : Token(email);
            Phone = Phone.Start(Server.BaseUrl, () =>
            {
                if (token != null) SettingsManager.Set(SettingsKey.AccessToken, token);
                antes?.Invoke();
            });
            return Phone;
        }

        /// <summary>A token the server gave the user with the seed's password.</summary>
        protected string Token(string email, string senha = null)
        {
            var auth = new AuthService(new HttpClient { BaseAddress = new Uri(Server.BaseUrl) }, Config.API_CLIENT_ID, Config.API_CLIENT_SECRET);
            return auth.GetToken(email, senha ?? (email == Demo ? DemoSenha : "senha123")).GetAwaiter().GetResult().AccessToken;
        }

        protected string Do(string line) => Phone.Do(line);

        /// <summary>
        /// The network fails while act runs: the server stops, then serves the same data (the
        /// session too) on its address again.
        /// </summary>
        protected void SemRede(Action act)
        {
            var porta = new Uri(Server.BaseUrl).Port;
            Server.DisposeAsync().AsTask().GetAwaiter().GetResult();
            act();
            Server = ApiServer.StartAsync(porta, Server.Data).GetAwaiter().GetResult();
        }

        /// <summary>The page on top, once it is of type T (waits for it).</summary>
        protected T Em<T>() where T : Page
        {
            Assert.True(Phone.WaitUntil(() => Phone.Top is T), $"expected {typeof(T).Name}, got:\n{Phone.Screen()}");
            return (T)Phone.Top;
        }

        /// <summary>The view model of the page on top.</summary>
        protected T Vm<T>() => Phone.OnMain(() => (T)Phone.Top.BindingContext);

        /// <summary>Waits until the screen shows the text.</summary>
        protected void Mostra(string texto) =>
            Assert.True(Phone.WaitUntil(() => Phone.Screen().Contains(texto)), $"\"{texto}\" not on:\n{Phone.Screen()}");

        /// <summary>The alerts shown so far, each "alert \"Title\": message [button]".</summary>
        protected string[] Alertas => Phone.Log.Where(l => l.StartsWith("alert ")).ToArray();

        protected void Alertou(string mensagem) =>
            Assert.True(Phone.WaitUntil(() => Alertas.Any(a => a.Contains(mensagem))), $"no alert \"{mensagem}\" in:\n{string.Join("\n", Phone.Log)}");

        protected Usuario DemoNoServidor => Server.Data.PorEmail(Demo);
    }
}
