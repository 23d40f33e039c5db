/*
 * Comment calls for an offer: two paged loads that each return an integer paired with a list of
 * comments, and a send whose optional comment id defaults to null.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using VelraTor.Core.Models;

namespace VelraTor.Core.Services
{
    public interface IComentarioService
    {
        Task<Tuple<int, IList<Comentario>>> Carregar(int ofertaId, int page);
    
        Task<Tuple<int, IList<Comentario>>> CarregarRecentes(int ofertaId, int page);

        Task<Comentario> Enviar(string mensagem, int ofertaId, int? comentarioId = null);
    }
}
