/*
 * Each test drives the app through a new Phone, then checks the toasts and activity lines it
 * printed or reads its SQLite database through SQL. Some steps go round the screens: private
 * members are reached by reflection, and the "URL" shared preference is changed between steps to
 * make a request fail. The sale tests depend on Phone.Sell starting each sale on a new second.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using Android.App;
using Xunit;

namespace Ixtetra.Tests
{
    /// <summary>The rules and error paths the jobs rest on.</summary>
    public class RuleTests
    {
        /// <summary>
        /// The toast depends on both the server address and the device id: an unreachable address,
        /// a device id with no file and a second device id are each covered.
        /// </summary>
        [Fact]
        public void ConfigureFailsWithoutServerOrFileAndRefusesASecondTime()
        {
            var stranger = new Phone("000000000000000");
            Assert.Contains("toast: Conexion Fallida (103)", stranger.Configure("https://127.0.0.2"));
            Assert.Contains("toast: No Hay Archivo Disponible", stranger.Configure());
            Assert.Contains("toast: Conexion Fallida (103)", new Phone("356938035643805").Configure());
            var phone = new Phone();
            phone.Configure();
            // Once a configuration is loaded, a second Configure is refused rather than replacing
            // it.
            Assert.Contains("toast: Existe Una Configuracion Cargada", phone.Configure());
        }

        [Fact]
        public void WrongResetPasswordAndEmptyFieldsAreRefused()
        {
            var phone = new Phone();
            phone.Configure();
            Assert.Contains("toast: Error De Clave", phone.Do("tap btnMaintenance", "tap btnResetSystem", "type TextPassword 1111", "tap buttonOK", "tap imageButtonBack", "tap btnBackMenu"));
            // One record is still counted after the wrong password, so the reset did not run.
            Assert.Equal(1, new SQL().findNumberRecords(phone.Db));
            // The command "type txtPhone " types an empty phone number while an amount is given,
            // so the empty-field check is what refuses the sale.
            Assert.Contains("toast: Uno o mas campos estan vacios", phone.Do("tap btnRechange", "type txtPhone ", "type ddlCarrier 100", "tap btnSend", "button Enviar"));
        }

        [Fact]
        public void RefusedTopUpShowsTheServersMessageAndIsNotStored()
        {
            var phone = new Phone();
            phone.Configure();
            // An amount of 0 makes the sale fail with this toast, and a query over the range from
            // 0000-00-00 to 9999-99-99 finds no stored sale.
            Assert.Contains("toast: Monto invalido", phone.Sell("8095550012", "0"));
            Assert.Empty(new SQL().GetReverseOption(phone.Db, "0000-00-00", "9999-99-99"));
        }

        [Fact]
        public void RevertedSaleLeavesTheListWhenNoTicketIsPrinted()
        {
            var phone = new Phone();
            phone.Configure();
            phone.Sell("8095550014", "50");
            // The reversal succeeds and the sale leaves the list, but answering No prints no line
            // starting with "ticket".
            Assert.DoesNotContain(phone.Do("tap btnRevert", "item Listview_Reverse 0", "button Reversar", "button No"), l => l.StartsWith("ticket"));
            Assert.Empty(phone.Rows(Resource.Id.Listview_Reverse));
            phone.Do("tap Revert_Back");
            phone.Sell("8095550015", "50");
            phone.Do("tap btnRevert", "item Listview_Reverse 0", "button Reversar");
            // The URL preference is changed only after Reversar is confirmed, so the request sent
            // when SI is tapped fails. The screen shows "Intente De Nuevo", returns to Revert, and
            // the list is still empty.
            Application.Context.GetSharedPreferences("UserInfo", 0).Edit().PutString("URL", "https://127.0.0.2").Apply();
            var lines = phone.Do("button SI");
            Assert.Contains("toast: Intente De Nuevo", lines);
            Assert.Contains("activity: Revert", lines);
            Assert.Empty(phone.Rows(Resource.Id.Listview_Reverse));
        }

        [Fact]
        public void SignatureAndCarrierNames()
        {
            // GetMD5 is looked up by name in the app's assembly and called by reflection.
            object md5 = Activator.CreateInstance(typeof(SQL).Assembly.GetType("Ixtetra.GetMD5"));
            Assert.Equal("EFEAAD00C9431E354B3029B6602E6726", md5.GetType().GetMethod("Request").Invoke(md5, new object[] { "u", "7", "p", "k" }));
            // Carrier code 2005 maps to Claro, and an unknown code falls back to N/D.
            Assert.Equal("Claro", new ServiceNameTraslate().Request("2005"));
            Assert.Equal("N/D", new ServiceNameTraslate().Request("9999"));
        }

        [Fact]
        public void WebRequestAnswersTimeoutConnectFailureAndEmptyForAnErrorStatus()
        {
            new Phone();
            var preferences = Application.Context.GetSharedPreferences("UserInfo", 0);
            // The preference is rewritten before each send, so each call goes to its own address.
            string Send(string url, string function)
            {
                preferences.Edit().PutString("URL", url).Apply();
                return new Web_Request().Send(function, "{}");
            }
            Assert.Equal("", Send("https://127.0.0.1", "pNoSuchFunction"));
            Assert.Equal("ConnectFailure", Send("https://127.0.0.2", "pGetFile"));
            // This listener accepts connections but never replies, which gives Timeout. It is
            // stopped in finally so the address is free again.
            var silent = new TcpListener(IPAddress.Parse("127.0.0.3"), 7571);
            silent.Start();
            try { Assert.Equal("Timeout", Send("https://127.0.0.3", "pGetFile")); }
            finally { silent.Stop(); }
        }

        [Fact]
        public void RevertWindowKeepsTheLastHoursUnreversedSalesAtAnyHour()
        {
            string Format(Activity screen, DateTime time)
            {
                // DateTimeSQLite is private, so reflection is used to get the exact text Rechange
                // stores and Revert queries with.
                return (string)screen.GetType().GetMethod("DateTimeSQLite", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(screen, new object[] { time });
            }
            // The 00:30 case puts the one-hour window across midnight, from 23:30 on 5 March to
            // 00:30 on 6 March.
            foreach (DateTime now in new[] { new DateTime(2024, 3, 5, 10, 5, 0), new DateTime(2024, 3, 5, 15, 20, 0), new DateTime(2024, 3, 6, 0, 30, 0) })
            {
                var sql = new SQL();
                string db = Path.Combine(Path.GetTempPath(), "ixtetra-window-" + Guid.NewGuid().ToString("N") + ".db");
                sql.createDatabase(db);
                // Sale 1, 13 minutes back, is inside the last hour. Sale 2, two hours back, is
                // outside it. Sale 3, five minutes back, is left out by
                // MarkReversedTransaction(db, 3), so only reference "1" remains.
                sql.insertTransaction("8095550013", "2005", "100", "1", "05032024", Format(new Rechange(), now.AddMinutes(-13)), db);
                sql.insertTransaction("8095550013", "2005", "100", "2", "05032024", Format(new Rechange(), now.AddHours(-2)), db);
                sql.insertTransaction("8095550013", "2005", "100", "3", "05032024", Format(new Rechange(), now.AddMinutes(-5)), db);
                sql.MarkReversedTransaction(db, 3);
                var kept = sql.GetReverseOption(db, Format(new Revert(), now.AddHours(-1)), Format(new Revert(), now));
                Assert.Equal(new[] { "1" }, kept.Select(t => t.originalOpReference));
            }
        }
    }
}
