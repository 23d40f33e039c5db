using System.Net.Http;
using System.Threading.Tasks;
using VelraTor.Core.Models;

namespace VelraTor.Core.Services
{
    /// <summary>
    /// The account: sign-up, the signed-in profile, its photo, push token and billing data.
    /// </summary>
    public class UserService : IUserService
    {
        private readonly ApiClient _api;

        public UserService(HttpClient client)
        {
            _api = new ApiClient(client);
        }

        public Task Cadastrar(string nome, string email, string senha, UserType type) =>
            Cadastrar(nome, null, email, senha, null, type);

        public Task Cadastrar(string nome, string last_name, string email, string senha, UserType type) =>
            Cadastrar(nome, last_name, email, senha, null, type);

        /// <summary>
        /// A taken e-mail or an invalid field is a 422 (APIValidationException keyed by field).
        /// </summary>
        public Task Cadastrar(string nome, string last_name, string email, string senha, string celular, UserType type) =>
            _api.SendAsync(HttpMethod.Post, "users", ApiClient.Form(
                ("name", nome),
                ("last_name", last_name),
                ("email", email),
                ("password", senha),
                ("mobile", celular),
                ("type", type == UserType.Store ? User.StoreType : User.UserType)));

        public Task Atualizar(string nome, string email, string senha) =>
            Atualizar(nome, null, email, senha, null);

        /// <summary>
        /// Null values are not sent, so the server keeps them: a null password keeps the old one.
        /// </summary>
        public Task Atualizar(string nome, string sobrenome, string email, string senha, string celular) =>
            _api.SendAsync(HttpMethod.Put, "user", ApiClient.Form(
                ("name", nome),
                ("last_name", sobrenome),
                ("email", email),
                ("password", senha),
                ("mobile", celular)));

        /// <summary>
        /// An unknown e-mail throws APINotFoundException.
        /// </summary>
        public Task ReiniciarSenha(string email) =>
            _api.SendAsync(HttpMethod.Post, "password/reset", ApiClient.Form(("email", email)));

        public Task<User> CarregarDados() => _api.GetAsync<User>("user");

        /// <summary>
        /// Uploads the picture as multipart and returns the URL the profile now holds.
        /// </summary>
        public Task<string> SalvarAvatar(byte[] bytes) =>
            _api.ValueAsync<string>(HttpMethod.Post, "user/avatar", "photo_url",
                ApiClient.Files("avatar", new[] { ("avatar.jpg", bytes) }));

        public Task<string> SalvarAvatar(string url) =>
            _api.ValueAsync<string>(HttpMethod.Post, "user/avatar", "photo_url", ApiClient.Form(("url", url)));

        public Task AtualizarPushToken(string token) =>
            _api.SendAsync(HttpMethod.Put, "user/push-token", ApiClient.Form(("token", token)));

        public Task SalvarDadosFaturamento(string cpf, string cep, string numero) =>
            _api.SendAsync(HttpMethod.Put, "user/faturamento", ApiClient.Form(("cpf", cpf), ("cep", cep), ("numero", numero)));
    }
}
