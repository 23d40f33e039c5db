using System;
using VelraTor.Api;
using VelraTor.Consumidor.Views;
using VelraTor.Core.Models;
using Xunit;

namespace VelraTor.Tests
{
    public class J13EconomiaTests : PhoneTest
    {
        [Fact]
        public void J13_MySavings_ShowsWhatTheServerSumsFromUsedCoupons()
        {
            // Used: the seed's offer 3 (12 - 8 = 4) and offer 25 (320 - 220 = 100); the active coupon of offer 2 does not count.
            Server.Data.Cupons.Add(new CupomRow { Id = 50, Codigo = "USADO025", UsuarioId = 1, OfertaId = 25, Status = CupomStatus.Usado,
                CreatedAt = DateTime.UtcNow.AddDays(-9), ExpiresAt = DateTime.UtcNow.AddDays(-2) });
            Abrir(Demo);
            Do("tap menu");
            Do("tap Minha Economia");
            Em<EconomiaPage>();
            Mostra("R$ 104,00"); // pt-BR, as every price
        }
    }
}
