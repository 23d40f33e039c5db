/*
 * Offer calls. Salvar takes a form body like the one Oferta.GetContent builds, UploadImages reads
 * local files through the given IFileHelper, Like and Dislike return an integer, and the paged
 * searches take a page number or OfertaSearchParam criteria.
 */
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;
using VelraTor.Core.IO;
using VelraTor.Core.Models;

namespace VelraTor.Core.Services
{
    public interface IOfertaService
    {
        Task<Oferta> Salvar(HttpContent dados);

        Task Excluir(int ofertaId);

        Task<OfertaImagem[]> UploadImages(int ofertaId, IList<OfertaImagem> files, IFileHelper fileHelper);

        Task<IList<Oferta>> Carregar();

        Task<PagedResult<Oferta>> CarregarArquivoPaginado(int page);

        Task<Oferta> Carregar(int id);

        Task<Oferta> CarregarComEmpresa(int id);

        Task<int> CarregarTotalOfertas();

        Task<PagedResult<Oferta>> CarregarPaginado(OfertaSearchParam criterios);

        Task<int> Like(int ofertaId);

        Task<int> Dislike(int ofertaId);

        Task<Oferta> Duplicar(int ofertaId);
    }
}
