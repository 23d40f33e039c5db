/*
 * Exercises the personal-data page: saving a new name, password and photo to the server, and
 * refusing to save when the password confirmation differs. It also covers photo picks that return
 * nothing or meet a refused camera permission. The DEVICE_PHOTO and DEVICE_PERMISSION environment
 * variables set what the device's picker and permission check answer.
 */
using System;
using System.IO;
using System.Linq;
using VelraTor.Consumidor;
using VelraTor.Consumidor.Views;
using Xunit;

namespace VelraTor.Tests
{
    public class J18DadosPessoaisTests : PhoneTest
    {
        private void AbrirMeusDados()
        {
            Abrir(Demo, () => SettingsManager.Set(SettingsKey.EmailUsuario, Demo)); // as the sign-in left it
            Do("tap menu");
            Do("tap Meus dados");
            Em<DadosPessoaisPage>();
        }

        [Fact]
        public void J18_MyData_SavesNamePasswordAndPhotos_AndAChangedEmailLogsOut()
        {
            var foto = Path.GetTempFileName();
            // The server must later hold exactly these bytes, as checked after saving.
            File.WriteAllBytes(foto, new byte[] { 0xFF, 0xD8, 1, 2, 3 });
            Environment.SetEnvironmentVariable("DEVICE_PHOTO", foto);
            AbrirMeusDados();
            Mostra("entry txtNome (Nome) = \"Ana\"");
            Mostra("entry txtEmail (E-mail) = \"demo@mellanex.example\"");
            Do("type txtNome Aninha");
            Do("type \"Nova senha\" nova123");
            Do("type txtSenhaConf nova123");
            Do("choose Galeria de fotos");
            Do("tap Alterar foto");
            Do("tap Salvar");
            Alertou("Dados atualizados com sucesso!");
            Em<DadosPessoaisPage>();
            var ana = DemoNoServidor;
            Assert.Equal("Aninha", ana.Name);
            Assert.True(ana.SenhaConfere("nova123"));
            // The server keys stored files by the last path segment of the user's PhotoUrl.
            Assert.Equal(new byte[] { 0xFF, 0xD8, 1, 2, 3 }, Server.Data.Arquivos[ana.PhotoUrl.Split('/').Last()].Bytes);

            // This second save also changes the email, which ends the session on HomePage. The
            // camera photo is a second upload, hence the two stored files.
            Do("choose Tirar foto");
            Do("tap Alterar foto");
            Do("type txtEmail ana@nova.example");
            Do("tap Salvar");
            Em<HomePage>();
            Assert.Equal("ana@nova.example", ana.Email);
            Assert.Equal(2, Server.Data.Arquivos.Count);
            File.Delete(foto);
        }

        [Fact]
        public void J18_PasswordConfirmationMismatch_AlertsAndSavesNothing()
        {
            AbrirMeusDados();
            Do("type \"Nova senha\" nova123");
            Do("type txtSenhaConf nova124");
            Do("tap Salvar");
            Alertou("Confira se preencheu os campos corretamente.");
            // The seed password still matches, so nothing was written.
            Assert.True(DemoNoServidor.SenhaConfere(DemoSenha));
            Assert.DoesNotContain(Alertas, a => a.Contains("Dados atualizados"));
        }

        [Fact]
        public void J18_ASecondPickCancelled_KeepsTheFirstPhoto_ARefusedCameraAlerts()
        {
            var foto = Path.GetTempFileName();
            File.WriteAllBytes(foto, new byte[] { 1, 2, 3 });
            Environment.SetEnvironmentVariable("DEVICE_PHOTO", foto);
            AbrirMeusDados();
            Do("choose Galeria de fotos");
            Do("tap Alterar foto");
            // With the variable cleared, the next gallery pick returns nothing.
            Environment.SetEnvironmentVariable("DEVICE_PHOTO", null);
            Do("choose Galeria de fotos");
            Do("tap Alterar foto"); // the gallery closed without a pick
            Do("tap Salvar");
            Alertou("Dados atualizados com sucesso!");
            // The first pick's bytes are what got saved, so the empty second pick did not replace
            // it.
            Assert.Equal(new byte[] { 1, 2, 3 }, Server.Data.Arquivos[DemoNoServidor.PhotoUrl.Split('/').Last()].Bytes);

            Environment.SetEnvironmentVariable("DEVICE_PERMISSION", "denied");
            Do("choose Tirar foto");
            Do("tap Alterar foto");
            // A refused permission must end in this alert, with nothing recorded in Phone.Errors.
            Alertou("Não foi possível completar a operação.");
            Assert.Empty(Phone.Errors);
            File.Delete(foto);
        }
    }
}
