/*
 * Sends a contact message made of a subject and a body.
 */
using System.Threading.Tasks;

namespace VelraTor.Core.Services
{
    public interface IContatoService
    {
        Task Enviar(string assunto, string mensagem);
    }
}
