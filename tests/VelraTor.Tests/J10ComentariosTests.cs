/*
 * Checks the comments page for an offer. Comments load ten per page, with the next page on scroll.
 * A sent comment goes on top, is saved on the server and clears the input. An empty list shows its
 * state until the first comment. The page opens from a coupon page and from a notification, and a
 * failed page request is retried on the next scroll.
 */
using System.Linq;
using VelraTor.Consumidor.Views;
using Xunit;

namespace VelraTor.Tests
{
    public class J10ComentariosTests : PhoneTest
    {
        [Fact]
        public void J10_Comments_PageOnScroll_SentCommentOnTopAndOnTheServer()
        {
            Abrir(Demo);
            Do("tap Café espresso duplo");
            Do("tap Comentários");

            Em<ComentariosPage>();
            Mostra("list -: 10 rows");
            Do("scroll");
            Mostra("list -: 14 rows");
            // Fourteen comments split into 10 and 4, and the oldest sits on the second page, so
            // the list runs newest first.
            Mostra("· Ana | Esse espresso é o melhor do centro!"); // the oldest, on page 2

            Do("type txtMensagem Vale a pena, recomendo!");
            Do("tap Enviar");
            Mostra("list -: 15 rows\n  · Ana | Vale a pena, recomendo!".Replace("\n", System.Environment.NewLine));
            Mostra("txtMensagem = \"\"");
            var enviado = Server.Data.Comentarios.Last();
            Assert.Equal((1, 1, "Vale a pena, recomendo!"), (enviado.OfertaId, enviado.UsuarioId, enviado.Mensagem));
        }

        [Fact]
        public void J10_FromTheCouponLinkAndANotification_EmptyListShowsItsStateUntilTheFirstComment()
        {
            Abrir(Demo);
            Do("tap Cappuccino cremoso");
            Do("tap Pegar cupom"); // the demo's coupon of offer 2
            Em<CupomDetailPage>();
            Do("tap Comentários");
            Em<ComentariosPage>();
            Mostra("Nenhum comentário ainda. Seja o primeiro a comentar!");
            Mostra("list -: 0 rows");
            Do("type txtMensagem Primeiro!");
            Do("tap Enviar");
            Mostra("list -: 1 rows");
            Assert.DoesNotContain("Nenhum comentário ainda", Phone.Screen());

            Do("tap menu");
            Do("tap Notificações");
            Do("tap Carla comentou em Café espresso duplo");
            Em<ComentariosPage>();
            Mostra("· Bruno | Recomendo o pão de queijo junto.");
            Mostra("list -: 10 rows");
        }

        [Fact]
        public void J10_APageThatFailed_IsAskedForAgainOnTheNextScroll()
        {
            Abrir(Demo);
            Do("tap Café espresso duplo");
            Do("tap Comentários");
            Mostra("list -: 10 rows");
            // The scroll inside SemRede fails; the following scroll must still reach 14 rows, so
            // the failed page was asked for again rather than skipped.
            SemRede(() => Do("scroll"));
            Alertou("Não foi possível completar a operação.");
            Do("scroll");
            Mostra("list -: 14 rows");
        }
    }
}
