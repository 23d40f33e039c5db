/*
 * Account calls. Three Cadastrar overloads add a last name and then a mobile number to the same
 * registration, and two Atualizar overloads do the same for updates. Further methods reset the
 * password, load the profile, save an avatar from bytes or a URL, and store push and billing data.
 */
using System.Threading.Tasks;
using VelraTor.Core.Models;

namespace VelraTor.Core.Services
{
    public interface IUserService
    {
        Task Cadastrar(string nome, string email, string senha, UserType type);

        Task Cadastrar(string nome, string last_name, string email, string senha, UserType type);

        Task Cadastrar(string nome, string last_name, string email, string senha, string celular, UserType type);

        Task Atualizar(string nome, string email, string senha);

        Task Atualizar(string nome, string sobrenome, string email, string senha, string celular);

        Task ReiniciarSenha(string email);

        Task<User> CarregarDados();

        Task<string> SalvarAvatar(byte[] bytes);

        Task<string> SalvarAvatar(string url);

        Task AtualizarPushToken(string token);

        Task SalvarDadosFaturamento(string cpf, string cep, string numero);
    }
}
