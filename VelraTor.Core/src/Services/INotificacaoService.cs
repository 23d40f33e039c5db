/*
 * Loads a page of notifications, paired with an integer, and creates a notification.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using VelraTor.Core.Models;

namespace VelraTor.Core.Services
{
    public interface INotificacaoService
    {
        Task<Tuple<int, IList<Notificacao>>> Carregar(int page);

        Task<Notificacao> Criar(Notificacao obj);
    }
}
