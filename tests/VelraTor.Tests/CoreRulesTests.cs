/*
 * Checks Core rules with no server: Oferta.Desconto, the AttachParameters string extension, and
 * reading PagedResult from the server's snake_case JSON. The CollectionBehavior attribute below
 * turns off parallel test runs for every class in this test assembly.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using VelraTor.Core;
using VelraTor.Core.Extensions;
using VelraTor.Core.Models;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace VelraTor.Tests
{
    /// <summary>
    /// Core rules every offer list rests on: the discount shown, the query string and the paged
    /// answer of the server.
    /// </summary>
    public class CoreRulesTests
    {
        /// <summary>
        /// The expected value is the share taken off the normal price: (200 − 175) / 200 = 12.5%
        /// becomes 12.
        /// </summary>
        [Theory]
        [InlineData(100, 80, 20)]
        [InlineData(200, 175, 12)] // 12.5 rounds to the even 12
        [InlineData(200, 173, 14)] // 13.5 rounds to the even 14
        public void Desconto_IsThePercentageOffWithBankersRounding(decimal normal, decimal promocional, decimal desconto)
        {
            var oferta = new Oferta { PrecoNormal = normal, PrecoPromocional = promocional };

            Assert.Equal(desconto, oferta.Desconto);
        }

        [Fact]
        public void AttachParameters_AppendsInOrderAndLeavesEmptyUnchanged()
        {
            var parameters = new Dictionary<string, string> { { "page", "2" }, { "q", "a%20b" } };

            // Values are appended exactly as given: "a%20b" is not encoded again. An empty
            // dictionary adds no "?".
            Assert.Equal("ofertas?page=2&q=a%20b", "ofertas".AttachParameters(parameters));
            Assert.Equal("ofertas", "ofertas".AttachParameters(new Dictionary<string, string>()));
        }

        [Fact]
        public void PagedResult_ReadsTheServersPagedJson()
        {
            // Snake_case keys map onto the model's names: likes fills Curtidas and user_liked
            // fills Curtiu.
            var json = "{\"current_page\":2,\"last_page\":3,\"total\":25,\"data\":[{\"id\":7,\"titulo\":\"Tênis\",\"likes\":4,\"user_liked\":true}]}";

            var page = JsonConvert.DeserializeObject<PagedResult<Oferta>>(json);

            Assert.Equal(2, page.CurrentPage);
            Assert.Equal(3, page.LastPage);
            Assert.Equal(25, page.Total);
            Assert.Equal(7, page.Data[0].ID);
            Assert.Equal(4, page.Data[0].Curtidas);
            Assert.True(page.Data[0].Curtiu);
        }
    }
}
