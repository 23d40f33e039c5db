/*
 * A company's followers by page, either as an integer-and-list pair or as a PagedResult whose page
 * defaults to 1.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using VelraTor.Core.Models;

namespace VelraTor.Core.Services
{
    public interface ISeguidorService
    {
        Task<Tuple<int, IList<Seguidor>>> CarregarSeguidores(int empresaId, int page);

        Task<PagedResult<Seguidor>> CarregarPaginado(int empresaId, int page = 1);
    }
}
