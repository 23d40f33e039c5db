/*
 * Company calls. The save methods accept prebuilt HttpContent, such as the form bodies that
 * GetContent on EmpresaGeral and EmpresaEndereco builds. The logo is saved from a file path read
 * through the given IFileHelper. Loads, follow state and a paged listing by position complete the
 * interface.
 */
using System.Net.Http;
using System.Threading.Tasks;
using VelraTor.Core.IO;
using VelraTor.Core.Models;

namespace VelraTor.Core.Services
{
    public interface IEmpresaService
    {
        Task<Empresa> SalvarDadosGerais(HttpContent dados);

        Task SalvarEndereco(HttpContent dados);

        Task SalvarContato(HttpContent dados);

        Task<string> SalvarLogo(string filePath, IFileHelper fileHelper);

        Task<EmpresaGeral> CarregarDadosGerais();

        Task<EmpresaEndereco> CarregarEndereco();

        Task<EmpresaContato> CarregarContato();

        Task<EmpresaDetalhes> CarregarDetalhes(int id);

        Task Follow(int storeID);

        Task Unfollow(int storeID);

        Task<bool> IsActive();

        Task<bool> Following(int storeID);

        Task<PagedResult<EmpresaSeguindo>> CarregarPaginadoAsync(int page, bool preferidas, double[] position);
    }
}
