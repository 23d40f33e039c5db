/*
 * Subscription calls: save by plan code and cycle, confirm by id, load the active subscription,
 * and test a plan for downgrade.
 */
using System.Threading.Tasks;
using VelraTor.Core.Models;

namespace VelraTor.Core.Services
{
    public interface IAssinaturaService
    {
        Task<Assinatura> Salvar(string codigo, string ciclo, bool alterarPlano);

        Task<EfetivarAssinaturaResult> Efetivar(string assinaturaId);

        Task<Assinatura> CarregarAtiva();

        Task<bool> IsDowngrade(string plano);
    }
}
