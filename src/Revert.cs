/*
 * Lists recent local transactions and sends a reversal for the one the user confirms. OnCreate
 * starts View_Options on a background task. View_Options prunes the local SQLite store with a
 * 24-hour cutoff, reads entries from the last hour into R_List and binds them through
 * adapter_listview_Reverse. Confirming a tapped row runs Send on another task, which posts a
 * hashed pRevert request built from the stored credentials. On result code 20 the local row is
 * marked and a ticket may be printed; most outcomes end by starting a fresh Revert, which reloads
 * the list.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.IO;
using Newtonsoft.Json;
using System.Net;
using System.Security.Cryptography;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Android.Telephony;
using Android.Content.PM;
using System.Threading.Tasks;
using System.Timers;


namespace Ixtetra
{
    [Activity(Label = "Anular", ScreenOrientation = ScreenOrientation.Portrait, Icon = "@drawable/CSQLogo")]
    public class Revert : Activity
    {

        public struct S_TopUp_Reverses
        {
            public string ID { get; set; }
            public string Monto { get; set; }
            public string Telefonica { get; set; }
            public string Telefono { get; set; }
            public string hora { get; set; }
        }
        /// <summary>
        /// Shared progress dialog; each background step replaces it before starting and dismisses
        /// it when done, so only the latest one is tracked.
        /// </summary>
        ProgressDialog progressDialog_Cancel;

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            // Create your application here
            SetContentView(Resource.Layout.Revert);
            FindViewById<ImageButton>(Resource.Id.Revert_Back).Click += delegate
            {
                StartActivity(typeof(Main_Menu));
            };
            progressDialog_Cancel = ProgressDialog.Show(this, "Espere Por Favor...", "Consultando...", true);
            var task = Task.Run(() =>
            {
                View_Options();
                progressDialog_Cancel.Dismiss();
            });
        }
        /// <summary>
        /// Filled once by View_Options and indexed by click position, so its order must stay the
        /// same as the adapter's.
        /// </summary>
        private List<cls_Reverse> R_List = new List<cls_Reverse>();
        private void View_Options()
        {
            SQL sql = new SQL();
            // Send rebuilds the same path, so both must name the same database file.
            string dbPath = System.IO.Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.MyDocuments), "db_sqlnet.db");
            DateTime DateTimeNow = System.DateTime.Now;
            // The cutoffs and the upper bound all come from one captured DateTimeNow, so the
            // window stays consistent.
            DateTime before24H = DateTimeNow.Add(new System.TimeSpan(-24, 0, 0));
            string before24HString = DateTimeSQLite(before24H);
            // The stamp from 24 hours ago goes to DeleteOldTransaction before any rows are read.
            sql.DeleteOldTransaction(dbPath, before24HString);

            DateTime before1H = DateTimeNow.Add(new System.TimeSpan(-1, 0, 0));
            string before1HString = DateTimeSQLite(before1H);
            string DateTimeNowString = DateTimeSQLite(DateTimeNow);
            // The one-hour-ago and current stamps are passed as the window for GetReverseOption.
            IEnumerable<Transaction> registered = sql.GetReverseOption(dbPath, before1HString, DateTimeNowString);
            foreach (var item in registered)
            {
                // Each stored transaction becomes a row of reference, amount, operator id, phone
                // and original date.
                R_List.Add(new cls_Reverse(item.originalOpReference, item.amount, item.operatorId, item.MSISDN, item.originalOpDate));
            }
            ListView lwreverse = FindViewById<ListView>(Resource.Id.Listview_Reverse);
            RunOnUiThread(() =>
                lwreverse.Adapter = new adapter_listview_Reverse(this, R_List)
            );

            // The handler reads R_List by position rather than asking the adapter.
            lwreverse.ItemClick += new EventHandler<AdapterView.ItemClickEventArgs>(OnListItemClick);

        }

        /// <summary>
        /// Builds a zero-padded, fixed-width year-month-day hour:minute:second.millisecond text, so
        /// string order matches time order; for example, 9 h 5 min 7 s 3 ms gives a time part of
        /// 09:05:07.003.
        /// </summary>
        private string DateTimeSQLite(DateTime datetime)
        {
            string dateTimeSQLite = String.Format("{0:0000}-{1:00}-{2:00} {3:00}:{4:00}:{5:00}.{6:000}", datetime.Year, datetime.Month, datetime.Day, datetime.Hour, datetime.Minute, datetime.Second, datetime.Millisecond);

            return dateTimeSQLite;
        }

        protected void OnListItemClick(object sender, AdapterView.ItemClickEventArgs e)
        {
            // e.Position indexes R_List directly, which relies on the adapter showing that same
            // list in the same order.
            cls_Reverse p = R_List[e.Position];
            Android.App.AlertDialog.Builder alertDialog = new Android.App.AlertDialog.Builder(this);

            ServiceNameTraslate SNT = new ServiceNameTraslate();
            string Carrier = SNT.Request(p.Telefonica);

            alertDialog.SetTitle("Telefonica:" + Carrier);
            alertDialog.SetMessage("Telefono: " + p.Telefono + "\nMonto: " + p.Monto);
            // The reversal runs off the UI thread; the row's ID, phone, operator id, amount and
            // original date go to Send in that order.
            alertDialog.SetPositiveButton("Reversar", (senderAlert, args) =>
            {
                progressDialog_Cancel = ProgressDialog.Show(this, "Espere Por Favor...", "Enviando...", true);
                var task = Task.Run(() =>
                {

                    Send(p.ID, p.Telefono, p.Telefonica, p.Monto, p.Hora);
                    progressDialog_Cancel.Dismiss();

                });

            });
            // Cancel only closes the dialog.
            alertDialog.SetNegativeButton("Cancelar", (senderAlert, args) =>
            {

            });
            // RunOnUiThread runs the call at once when already on the UI thread and posts it
            // otherwise.
            RunOnUiThread(() =>
                alertDialog.Show()
            );
        }

        private void Send(string ID, string Phone, string Carrier, string Amount, string Date)
        {
            try
            {
                // Credentials, key, terminal and printer settings all come from the UserInfo
                // preferences; a missing entry reads as an empty string.
                ISharedPreferences Settings = Android.App.Application.Context.GetSharedPreferences("UserInfo", FileCreationMode.Private);

                GetMD5 md5 = new GetMD5();
                DateTime DateTimeNow = System.DateTime.Now;
                string UserName = Settings.GetString("UserName", "");
                string Password = Settings.GetString("Password", "");
                string Key = Settings.GetString("_Key", "");
                string _terminal = Settings.GetString("_terminal", "");
                string print_enable = Settings.GetString("print_enable", "");
                string _print_name = Settings.GetString("print_name", "");

                // localRef writes the month without a leading zero, so it has nine characters for
                // months 1 to 9 and ten for 10 to 12. The same value is sent, fed into the hash
                // and later used to fetch the ticket.
                string localRef = DateTimeNow.ToString("MddHHmmss");
                string date = DateTimeNow.ToString("ddMMyyyy");

                S_pRevert pRevert = new S_pRevert();
                S_pRevert_Data pRevertData = new S_pRevert_Data();
                pRevertData.user = UserName;
                pRevertData.password = Password;
                pRevertData.terminal = _terminal;
                // The hash takes the user name, localRef, password and key, so localRef must not
                // change between hashing and sending.
                pRevertData.hash = md5.Request(UserName, localRef, Password, Key);
                pRevertData.localRef = localRef;
                pRevertData.date = date;
                pRevertData.time = DateTimeNow.ToString("HHmmss");
                pRevertData.MSISDNDestination = Phone;
                pRevertData.operatorId = Carrier;
                // Two zeros are appended to the stored amount text, so "50" becomes "5000".
                pRevertData.amount = Amount + "00";
                pRevertData.originalOpReference = ID;
                pRevertData.originalOpDate = Date;

                // No ticket is requested with the reversal; printing fetches one separately
                // through pGetTicket.
                pRevertData.getTicket = "false";
                pRevert.q = pRevertData;

                string PostData = JsonConvert.SerializeObject(pRevert);
                Web_Request WR = new Web_Request();

                string Response = WR.Send("pRevert", PostData);

                if (Response != null && Response != "")
                {
                    // RootObject here is Revert's nested type, whose d holds RevertResult, not the
                    // summary envelope used by R_Sales_Resum.
                    RootObject m = JsonConvert.DeserializeObject<RootObject>(Response);
                    string Mensaje = m.d.RevertResult.resultMessage;
                    // The server message is shown for every parsed reply, whether or not it
                    // reports success.
                    RunOnUiThread(() =>
                    {
                        Toast.MakeText(this, Mensaje, ToastLength.Long).Show();
                    });

                    // Only result code 20 leads to marking the local row and offering a receipt.
                    if (m.d.RevertResult.resultCode == 20)
                    {
                        string dbPath = System.IO.Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.MyDocuments), "db_sqlnet.db");
                        SQL sql = new SQL();
                        // ID must be an integer string; otherwise Convert.ToInt32 throws and the
                        // outer catch shows the retry toast.
                        sql.MarkReversedTransaction(dbPath, Convert.ToInt32(ID));

                        // A print_enable value of "1" offers a receipt; any other value restarts
                        // Revert right away.
                        if (print_enable == "1")
                        {
                            Android.App.AlertDialog.Builder alert = new Android.App.AlertDialog.Builder(this);
                            alert.SetTitle("Imprimir");
                            alert.SetMessage("Quiere Imprimir un recibo de la recarga que se acaba de anular");
                            alert.SetPositiveButton("SI", delegate
                            {
                                progressDialog_Cancel = ProgressDialog.Show(this, "Espere Por Favor...", "Imprimiendo...", true);
                                // Printing runs on its own task, and its dialog replaces
                                // progressDialog_Cancel; Revert restarts after printing whether it
                                // succeeded or not.
                                var task = Task.Run(() =>
                                {
                                    try
                                    {
                                        Print Pt = new Print();

                                        S_Print PGetTicket = new S_Print();
                                        // The ticket lookup uses today's date as yyyy-MM-dd, the
                                        // new localRef and the terminal.
                                        PGetTicket.date = DateTimeNow.ToString("yyyy-MM-dd");
                                        PGetTicket.localref = localRef;
                                        PGetTicket.terminalid = _terminal;

                                        string PostData1 = JsonConvert.SerializeObject(PGetTicket);

                                        string Ticket = WR.Send("pGetTicket", PostData1);

                                        S_Toprint ST = JsonConvert.DeserializeObject<S_Toprint>(Ticket);
                                        string stringToprint = ST.d;
                                        // Literal backslash markers in the ticket text are
                                        // rewritten: \n becomes a newline, \B and \b become the
                                        // byte sequences shown, and \C and \c are removed. A
                                        // trailing sequence is then appended before the text goes
                                        // to the printer.
                                        stringToprint = stringToprint.Replace(@"\n", "\n");
                                        stringToprint = stringToprint.Replace(@"\B", "\x1B" + "E" + "\x01");
                                        stringToprint = stringToprint.Replace(@"\b", "\x1B" + "E" + "\x00");
                                        stringToprint = stringToprint.Replace(@"\C", string.Empty);
                                        stringToprint = stringToprint.Replace(@"\c", string.Empty);


                                        stringToprint += "\x1B" + "d" + "\x04";

                                        Pt.Send(_print_name, stringToprint);
                                    }
                                    catch
                                    {
                                        // Any failure while fetching, parsing or printing the
                                        // ticket lands here and shows a retry toast.
                                        RunOnUiThread(() =>
                                        {
                                            Toast.MakeText(this, "Intente De Nuevo", ToastLength.Long).Show();
                                        });
                                    }

                                    progressDialog_Cancel.Dismiss();

                                    var intent = new Intent(this, typeof(Revert));
                                    StartActivity(intent);
                                });

                            });
                            // Declining the receipt restarts Revert so the list reloads.
                            alert.SetNegativeButton("No", (senderAlert, args) =>
                            {
                                var intent = new Intent(this, typeof(Revert));
                                StartActivity(intent);
                            });
                            RunOnUiThread(() =>
                                alert.Show()
                            );
                        }
                        else
                        {
                            var intent = new Intent(this, typeof(Revert));
                            StartActivity(intent);

                        }


                    }
                    else
                    {
                        // A result code other than 20 restarts Revert after the message toast.
                        var intent = new Intent(this, typeof(Revert));
                        StartActivity(intent);
                    }


                }
                else
                {
                    // Reached for a null or empty reply; it shows the TimeOut toast and restarts
                    // Revert.
                    if (Response != "Timeout")
                    {
                        RunOnUiThread(() =>
                        {
                            Toast.MakeText(this, "TimeOut", ToastLength.Long).Show();
                        });
                        var intent = new Intent(this, typeof(Revert));
                        StartActivity(intent);
                    }
                }
            }
            catch
            {
                // Exceptions from the request or from parsing end here; Revert is not restarted,
                // so the current screen stays.
                RunOnUiThread(() =>
                {
                    Toast.MakeText(this, "Intente De Nuevo", ToastLength.Long).Show();
                });
            }

        }

        /// <summary>
        /// Body for pGetTicket; the property names become the JSON keys.
        /// </summary>
        public class S_Print
        {
            public string date { get; set; }
            public string localref { get; set; }
            public string terminalid { get; set; }
        }

        public class S_TopUpCancel
        {
            public string Result { get; set; }
            public string Mensaje { get; set; }
            public string Balance { get; set; }
        }
        /// <summary>
        /// These fields are serialized under their exact names inside q, the wrapper S_pRevert
        /// provides.
        /// </summary>
        public struct S_pRevert_Data
        {
            public string user;
            public string password;
            public string terminal;
            public string hash;
            public string localRef;
            public string date;
            public string time;
            public string MSISDNDestination;
            public string operatorId;
            public string amount;
            public string originalOpReference;
            public string originalOpDate;
            public string getTicket;
        }
        public class S_pRevert
        {
            public S_pRevert_Data q { get; set; }
        }
        /// <summary>
        /// Send acts only on resultCode and resultMessage; the other members are filled by
        /// deserialization but never read.
        /// </summary>
        public class RevertResult
        {
            public string Authorization { get; set; }
            public object Ticket { get; set; }
            public int resultCode { get; set; }
            public bool resultCodeSpecified { get; set; }
            public string resultMessage { get; set; }
        }

        public class D
        {
            public string __type { get; set; }
            public RevertResult RevertResult { get; set; }
        }

        public class RootObject
        {
            public D d { get; set; }
        }

        /// <summary>
        /// Ticket reply: d holds the ticket text with the backslash markers that Send rewrites
        /// before printing.
        /// </summary>
        public class S_Toprint
        {
            public string d { get; set; }
        }
    }
}
