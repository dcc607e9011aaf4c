/*
 * Each test starts from a new Phone and drives the app with the command words the device driver
 * reads (tap, type, select, item, button, date, home, back, start). It then checks the output
 * lines that come back, the activity in front on Host, the app's database read through SQL, and
 * files under the phone's data folder. Configure runs first wherever a test needs a configured
 * terminal, and Sell makes the sales that the revert and report tests then look for.
 */
using System.IO;
using System.Linq;
using Android.App;
using Android.Webkit;
using Android.Widget;
using Xunit;

namespace Ixtetra.Tests
{
    /// <summary>One test a job, each from the launcher as a user runs it.</summary>
    public class JobTests
    {
        [Fact]
        public void LauncherOpensMainMenuAndItsMenus()
        {
            var phone = new Phone();
            // Starting the phone leaves exactly one output line, the launcher's activity. Do
            // returns the lines of all the commands it is given, so the back after tap btnReports
            // is among the lines checked.
            Assert.Equal("activity: Main_Menu", phone.Lines.Single());
            Assert.Contains("activity: Main_Reports", phone.Do("tap btnReports", "back"));
            Assert.Contains("activity: Pos_Maintenance", phone.Do("tap btnMaintenance"));
        }

        [Fact]
        public void ConfigureStoresTerminalAllowedOffersAndLogos()
        {
            var phone = new Phone();
            Assert.Contains("toast: Archivo Configurado", phone.Configure());
            // A configured phone has one record here, while ResetClearsTheConfiguration expects -1
            // after a reset.
            Assert.Equal(1, new SQL().findNumberRecords(phone.Db));
            Assert.Equal(new[] { 2005, 2003 }, new SQL().GetMenu(phone.Db).Select(m => m.skuid));
            // Logos are stored only for the skuids in the menu above, so prod2001 is absent
            // because 2001 is not one of them.
            Assert.True(File.Exists(Path.Combine(phone.Data, "Pictures", "prod2005.jpg")));
            Assert.False(File.Exists(Path.Combine(phone.Data, "Pictures", "prod2001.jpg")));
        }

        [Fact]
        public void ResetClearsTheConfiguration()
        {
            var phone = new Phone();
            phone.Configure();
            // The reset goes through a password field and its OK button. The toast shows that it
            // ran, and the checks below show what it cleared: the record count and the stored
            // terminal preference.
            Assert.Contains("toast: Sistema Reiniciado", phone.Do("tap btnMaintenance", "tap btnResetSystem", "type TextPassword 4321", "tap buttonOK"));
            Assert.Equal(-1, new SQL().findNumberRecords(phone.Db));
            Assert.Equal("", Application.Context.GetSharedPreferences("UserInfo", 0).GetString("_terminal", ""));
        }

        [Fact]
        public void TopUpIsAcceptedStoredAndPrinted()
        {
            var phone = new Phone();
            phone.Configure();
            phone.Do("tap btnRechange", "select spnCarrierList 1");
            // Position 1 of the carrier list is the second menu entry, 2003, so its prefix and
            // logo fill the form. The back below leaves this form before Sell, and the sale is
            // later stored as 2005.
            Assert.Equal("829", Host.Front.FindViewById<EditText>(Resource.Id.txtPhone).Text);
            Assert.EndsWith("prod2003.jpg", Host.Front.FindViewById<ImageView>(Resource.Id.img_carrier).Bitmap.Path);
            phone.Do("back");
            var lines = phone.Sell("8095550004", "100");
            Assert.Contains("toast: Recarga enviada satisfactoriamente", lines);
            Assert.Contains(lines, l => l.StartsWith("ticket MPT-II:") && l.Contains("RECARGA") && l.Contains("8095550004"));
            // The date bounds are wide enough to include today's sale, and Single also proves that
            // exactly one sale was stored.
            var sale = new SQL().GetReverseOption(phone.Db, "0000-00-00", "9999-99-99").Single();
            Assert.Equal(("8095550004", "2005", "100"), (sale.MSISDN, sale.operatorId, sale.amount));
        }

        [Fact]
        public void RevertListsTheSaleRevertsItThenLeavesItOut()
        {
            var phone = new Phone();
            phone.Configure();
            phone.Sell("8095550005", "50");
            phone.Do("tap btnRevert");
            Assert.Equal(new[] { "Claro | RD$50.00 | 8095550005" }, phone.Rows(Resource.Id.Listview_Reverse));
            // Selecting the row and pressing Reversar gives the success toast. The ANULACION
            // ticket prints only once the following dialog is answered with SI.
            Assert.Contains("toast: Reverso Exitoso", phone.Do("item Listview_Reverse 0", "button Reversar"));
            Assert.Contains(phone.Do("button SI"), l => l.StartsWith("ticket MPT-II:") && l.Contains("ANULACION"));
            // After the revert, the sale is left out of the list.
            Assert.Empty(phone.Rows(Resource.Id.Listview_Reverse));
        }

        [Fact]
        public void DetailedSalesListAndPrintTheDaysSales()
        {
            var phone = new Phone("356938035643802");
            phone.Configure();
            phone.Sell("8095550006", "100");
            phone.Do("tap btnReports", "tap btnSalesDetails");
            Assert.Equal(new[] { "Claro | 8095550006 | RD$100.00" }, phone.Rows(Resource.Id.List_view_Sales_Details));
            // home sends the action bar's Up item, after which drawer entry 3 prints the listed
            // sale.
            Assert.Contains(phone.Do("home", "item left_drawer 3"), l => l.StartsWith("ticket MPT-II:") && l.Contains("Claro 8095550006  $100"));
            // After entries 0 and 2, with yesterday given in the date dialog, today's sale must
            // still be listed.
            phone.Do("item left_drawer 0", "date " + System.DateTime.Today.AddDays(-1).ToString("yyyy-MM-dd"), "item left_drawer 2");
            Assert.Equal(new[] { "Claro | 8095550006 | RD$100.00" }, phone.Rows(Resource.Id.List_view_Sales_Details));
        }

        [Fact]
        public void SummarisedSalesGroupByCarrierWithTotal()
        {
            var phone = new Phone("356938035643803");
            phone.Configure();
            phone.Sell("8095550007", "100");
            phone.Sell("8295550007", "50", 1);
            phone.Do("tap btnReports", "tap btnSalesResum");
            // The rows do not follow the order of the sales: the 50 sale was made second but comes
            // first. The TOTAL row adds 100 and 50.
            Assert.Equal(new[] { "Orange | RD$50.00", "Claro | RD$100.00", "TOTAL: | RD$150.00" }, phone.Rows(Resource.Id.listviewResum));
            // Index 2 is the TOTAL row of the three rows checked above.
            Assert.Equal("2", ((Adapter_Sales_Resum)Host.Front.FindViewById<ListView>(Resource.Id.listviewResum).Adapter)[2].Commission);
        }

        [Fact]
        public void RangeSummaryGroupsByCarrierWithTotalAndPrints()
        {
            var phone = new Phone("356938035643804");
            phone.Configure();
            phone.Sell("8095550008", "200");
            phone.Do("tap btnReports", "tap btnShoppingMade");
            Assert.Equal(new[] { "Claro | RD$200.00", "TOTAL: | RD$200.00" }, phone.Rows(Resource.Id.listView1));
            // Index 1 is the TOTAL row in this list.
            Assert.Equal("1", ((Adapter_Shopping)Host.Front.FindViewById<ListView>(Resource.Id.listView1).Adapter)[1].Date);
            Assert.Contains(phone.Do("item left_drawer 3"), l => l.StartsWith("ticket MPT-II:") && l.Contains("2005 Claro  $200"));
        }

        [Fact]
        public void InvoicesLoadsItsSiteAndBackGoesBackInHistory()
        {
            var phone = new Phone();
            // The driver's type command on a WebView follows the link instead of filling a field.
            // Back then returns to the page loaded before it, which is the site root checked
            // below.
            phone.Do("tap btnInvoices", "type wv_Invoices https://www.ixtetra.example/facturas", "back");
            Assert.Equal("https://www.ixtetra.example", Host.Front.FindViewById<WebView>(Resource.Id.wv_Invoices).Url);
            // With no history left in the page, a second back finishes the activity and returns to
            // the main menu.
            Assert.Contains("activity finished: Invoices, back to Main_Menu", phone.Do("back"));
        }

        [Fact]
        public void RequestShowsTheTopUpLayoutOnly()
        {
            var phone = new Phone();
            phone.Do("start Request");
            Assert.IsType<Request>(Host.Front);
            // Request is started by its type name, not from a menu, and tapping send must show no
            // dialog.
            Assert.DoesNotContain(phone.Do("tap btnSend"), l => l.StartsWith("dialog:"));
        }

        [Fact]
        public void VerificationAndConnectionControllerAnswer()
        {
            var phone = new Phone();
            phone.Configure();
            phone.Sell("8095550011", "100");
            var sale = new SQL().GetReverseOption(phone.Db, "0000-00-00", "9999-99-99").Single();
            Assert.Equal(20, new Verification().Send(sale.MSISDN, sale.originalOpReference, sale.originalOpDate));
            Assert.True(new ConnectionController(Host.Front).isConnectingToInternet());
            // Host.Connected is the network switch that Driver.Start sets from the network
            // setting. Turning it off must make the controller report no connection.
            Host.Connected = false;
            Assert.False(new ConnectionController(Host.Front).isConnectingToInternet());
        }
    }
}
