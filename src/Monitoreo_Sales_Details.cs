/*
 * Shows a terminal's detailed sales for a date range fetched from a remote service, with a side
 * drawer to pick the From and To dates, refresh, print to a Bluetooth printer, or close the
 * drawer. OnCreate sets both dates to today and starts the first query; call shows a progress
 * dialog and runs View_Report on a background task, which reads the terminal and printer settings
 * from the UserInfo preferences, sends a JSON request, turns each returned item into a
 * cls_Sales_Details row and swaps that list in on the UI thread. Changing a date only relabels the
 * drawer; the list changes after Refrescar. Printing reads R_List and the settings that
 * View_Report loaded, so it depends on a report having run.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Android.Support.V4.App;
using Android.Support.V4.Widget;
using System.Threading.Tasks;
using Newtonsoft.Json;
using System.Globalization;
using Java.Text;
using Android;
using System.Runtime.Remoting;
using Android.Graphics;
using SQLite;
using Android.Bluetooth;
using Java.Util;
using Android.Hardware.Fingerprints;
using Java.Lang;
using ActionBarDrawerToggle = Android.Support.V4.App.ActionBarDrawerToggle;
using Uri = Android.Net.Uri;


namespace Ixtetra
{
    [Activity(Label = "Ventas Detalladas", ScreenOrientation = Android.Content.PM.ScreenOrientation.SensorPortrait, Icon = "@drawable/CSQLogo")]
    public class R_Sales_Details : Activity
    {
        //Progress Bar
        private ProgressDialog progressDialog;
        private List<string> mLeftItems = new List<string>();
        //List array String
        private List<cls_Sales_Details> R_List=new List<cls_Sales_Details>();
        //Drawer
        private DrawerLayout mDrawerLayout;
        private ArrayAdapter mLeftAdapter;
        private ListView mLeftDrawer;
        private ActionBarDrawerToggle mDrawerToggle;
        /// <summary>
        /// Drawer labels; positions 0 to 4 drive the ItemClick dispatch, and entries 0 and 1 are
        /// rewritten whenever a date is picked.
        /// </summary>
        private string[] items;
        //Dialog
        static readonly CultureInfo esES = new CultureInfo("es-ES");
        static readonly DateFormat dateFormat = new SimpleDateFormat("yyyy-MM-dd");
        static readonly Java.Util.Date date = new Java.Util.Date();
        /// <summary>
        /// Shared by both date pickers: the date picked last becomes the starting date of a picker
        /// that is created afterwards.
        /// </summary>
        DateTime _date;
        //Variables
        string From,To, _terminal, _print_enable, _print_name;

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);

            // Both bounds start as today in yyyy-MM-dd, so the first report covers the current day
            // only.
            _date = DateTime.Today;
            From = _date.ToString("yyyy-MM-dd", esES);
            To = _date.ToString("yyyy-MM-dd", esES);

            //Set Screen
            SetContentView(Resource.Layout.Main_Sales_Details);

            // Get our UI controls from the loaded layout: 
            mDrawerLayout = FindViewById<DrawerLayout>(Resource.Id.drawer_layout);
            mLeftDrawer = FindViewById<ListView>(Resource.Id.left_drawer);

            //Botton Excecute Report
            items = new string[] { "Desde: "+From, "Hasta: "+To,"Refrescar", "Imprimir","Cerrar"};
            // set up the drawer's list view with items and click listener
            mDrawerToggle = new Pos_Sales_Details_DrawerToggle(this, mDrawerLayout, Resource.Drawable.DrawerIcon, Resource.String.drawer_open,Resource.String.drawer_close);
            mLeftAdapter = new ArrayAdapter<string>(this, Android.Resource.Layout.SimpleListItem1, items);
            mLeftDrawer.Adapter = mLeftAdapter;

            var c = new SdkName();
            // Convert.ToInt32 throws FormatException on the empty string that find returns after
            // an ExecutionEngineException.
            int sdkversion = Convert.ToInt32(c.find());

            Button button_back = FindViewById<Button>(Resource.Id.btnBack);

            // From API 11 the action bar carries the drawer toggle and the home button, so the
            // on-screen back button is hidden; below that, the button is what opens the drawer.
            if (sdkversion >= 11)
            {
                //Call Drawer
                mDrawerLayout.SetDrawerListener(mDrawerToggle);
                ActionBar.SetDisplayHomeAsUpEnabled(true);
                ActionBar.SetHomeButtonEnabled(true);
                ActionBar.SetDisplayShowTitleEnabled(true);
                button_back.Visibility = ViewStates.Invisible;
            }

            // React to user clicks on main menu button
            button_back.Click += (d, e) =>
            {
                mDrawerLayout.OpenDrawer(mLeftDrawer);
            };

            //Clock Back Main Menu
            ImageButton button_main = FindViewById<ImageButton>(Resource.Id.btnmain);

            // React to user clicks on main menu button
            button_main.Click += (d, e) =>
            {
                // Starts Main_Reports on top of this activity without finishing it.
                StartActivity(typeof(Main_Reports));
            };

            //ListItem Drawer
            mLeftDrawer.ItemClick += delegate (object sender, AdapterView.ItemClickEventArgs e)
            {
                //Date Init
                string position = e.Position.ToString();
                //First Item Date FROM
                if (position == "0")
                {
                    // ShowDialog with id 0 or 1 reaches OnCreateDialog; Android builds each id's
                    // dialog once and reuses it on later calls.
                    ShowDialog(0);
                }

                //Date To
                if (position == "1")
                {
                    ShowDialog(1);
                }
                if (position == "2")
                {
                    Refresh();
                }

                //Print
                if (position == "3")
                {
                    // _print_enable is only set by View_Report, so it stays null until a report
                    // has run; only the value "1" enables printing.
                    if (_print_enable == "1")
                    {
                        Print Print = new Print();
                        //Print Title
                        char size = '\x11';
                        string PrintData = "";


                        //Print Title
                        PrintData = "\x1B@"; //reset 
                        PrintData += "\x1D!" + size;
                        PrintData += " Venta Detallada";
                        PrintData += "\x1D!" + '\0';
                        PrintData += "\n" + "\n";
                        // "E" is its own literal because a C# \x escape takes up to four hex
                        // digits, and "\x1BE" would be read as a single different character.
                        PrintData += "\x1B" + "E" + '\x01' + "Terminal:" + _terminal + "\x1B" + "E" + '\0';
                        PrintData += "\n";
                        PrintData += "\x1B" + "E" + '\x01' + "Desde:" + From + "\x1B" + "E" + '\0';
                        PrintData += "\n";
                        PrintData += "\x1B" + "E" + '\x01' + "Hasta:" + To + "\x1B" + "E" + '\0';
                        PrintData += "\n";
                        PrintData += "\x1B" + "E" + '\x01' + "--------------------------------" + "\x1B" + "E" + '\0';
                        PrintData += "\n";

                        // Each sale prints as two lines, date with local reference and then
                        // service, Eusid and amount, followed by two empty lines.
                        var Count = R_List.Count();
                        for (int j = 0; j < Count; j++)
                        {

                            var line = R_List[j].Terminaldate + "   " + R_List[j].Localref;
                            PrintData += "\x1B" + "E" + '\x01' + line + "\x1B" + "E" + '\0';
                            PrintData += "\n";

                            var line1 = R_List[j].Service + " " + R_List[j].Eusid + "  $" + R_List[j].Amount;
                            PrintData += "\x1B" + "E" + '\x01' + line1 + "\x1B" + "E" + '\0';
                            PrintData += "\n";
                            PrintData += "\n";
                            PrintData += "\n";
                        }
                        PrintData += "\x1B" + "E" + '\x01' + "--------------------------------" + "\x1B" + "E" + '\0';
                        // 'd' is also a hex digit, so it is kept as a separate char literal after
                        // \x1B for the same reason as "E".
                        PrintData += "\x1B" + 'd' + '\x04';
                        // Print encodes the text byte for byte and writes it to the paired device
                        // named _print_name; failures are not reported back here.
                        Print.Send(_print_name, PrintData);
                    }
                }

                //Close
                if (position == "4")
                {
                    mDrawerLayout.CloseDrawer(mLeftDrawer);
                }
            };
            // Runs the first query for today as soon as the screen is set up.
            call(From, To);

        }

        private void Refresh()
        {
            call(From, To);
        }

        protected override void OnPostCreate(Bundle savedInstanceState)
        {

            base.OnPostCreate(savedInstanceState);
            // Syncs the toggle icon with the drawer state that was restored in OnCreate.
            mDrawerToggle.SyncState();
        }

        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            // Lets the toggle consume the home-icon tap that opens or closes the drawer.
            if (mDrawerToggle.OnOptionsItemSelected(item))
            {
                return true;
            }
            return base.OnOptionsItemSelected(item);
        }

        protected override Dialog OnCreateDialog(int id)
        {
            if (id == 0)
            {
                // DatePickerDialog counts months from 0 and DateTime from 1, so March (3) is
                // passed as 2.
                return new DatePickerDialog(this, HandleDateSetFrom, _date.Year, _date.Month - 1, _date.Day);
            }
            else
            {
                // Any id other than 0 gets the To picker.
                return new DatePickerDialog(this, HandleDateSetTo, _date.Year, _date.Month - 1, _date.Day);
            }
        }

        private void HandleDateSetFrom(object sender, DatePickerDialog.DateSetEventArgs e)
        {
            // e.Date already carries the 1-based month, so no adjustment is needed on the way
            // back.
            _date = e.Date;
            From = _date.ToString("yyyy-MM-dd", esES);
            items[0] = "Desde: " + From;
            // A new adapter over the same array makes the drawer redraw the changed label; the
            // list itself is not queried again.
            mLeftAdapter = new ArrayAdapter<string>(this, Android.Resource.Layout.SimpleListItem1, items);
            mLeftDrawer.Adapter = mLeftAdapter;
        }

        private void HandleDateSetTo(object sender, DatePickerDialog.DateSetEventArgs e)
        {
            _date = e.Date;
            To = _date.ToString("yyyy-MM-dd", esES);
            items[1] = "Hasta: " + To;
            mLeftAdapter = new ArrayAdapter<string>(this, Android.Resource.Layout.SimpleListItem1, items);
            mLeftDrawer.Adapter = mLeftAdapter;
        }

        #region Body of the Program
        /// <summary>
        /// The parameters shadow the From and To fields; the values passed in are what View_Report
        /// queries.
        /// </summary>
        private void call(string From, string To)
        {
            //Progress Bar
            progressDialog = ProgressDialog.Show(this, "Espere Por Favor...", "Consultando...", true);

            //Llamada asincrona

            Task.Run(() =>
            {
                View_Report(From,To);
                // Dismiss runs once View_Report returns, whether or not any rows were found.
                progressDialog.Dismiss();
            });
        }

        #endregion
        #region View Report Method

        /// <summary>
        /// Json.NET serializes the public fields with their names as keys, so renaming a field
        /// changes the request the service receives.
        /// </summary>
        public struct S_GetDetailedTransactionList
        {
            public string datei;
            public string datef;
            public string terminalid;
            public string initialrow;
            public string finalrow;
        }

        /// <summary>
        /// Mirrors the response, whose payload sits under a top-level d object.
        /// </summary>
        public class R_Detailed
        {
            public D d { get; set; }
        }
        public class D
        {
            public string __type { get; set; }
            /// <summary>
            /// Used as the loop bound over Items in View_Report, so Items must hold at least that
            /// many entries.
            /// </summary>
            public int ItemCount { get; set; }
            public List<Item> Items { get; set; }
            public int resultCode { get; set; }
            public object resultMessage { get; set; }
        }
        public class Item
        {
            public int row { get; set; }
            public string serverdate { get; set; }
            public string terminaldate { get; set; }
            public int terminalid { get; set; }
            public string operation { get; set; }
            public int skuid { get; set; }
            public string _operator { get; set; }
            /// <summary>
            /// Read as a double and turned back into text with ToString, which uses the current
            /// culture's decimal separator.
            /// </summary>
            public double amount { get; set; }
            public string destinationtarget { get; set; }
            public int localref { get; set; }
            public int resultcode { get; set; }
            public string finalstatus { get; set; }
            public string  operatorreference { get; set; }
        }

        private void View_Report(string _From, string _To)
        {
            //Session
            ISharedPreferences Login = Android.App.Application.Context.GetSharedPreferences("UserInfo", FileCreationMode.Private);
            //Clase sku a Txt
            ServiceNameTraslate ServiceNameTraslate = new ServiceNameTraslate();

            //Variables
            _terminal = Login.GetString("_terminal", "");
            _print_enable = Login.GetString("print_enable", "");
            _print_name = Login.GetString("print_name", "");
            //Inicilizar Variables para que no se repita el List
            List<cls_Sales_Details> New_List = new List<cls_Sales_Details>();

            //Request
            // Asks the service for rows 0 to 20 only; further sales in the range are not
            // requested.
            string _initialrow = "0";
            string _finalrow = "20";
            //Preparar Data
            var request = JsonConvert.SerializeObject(new S_GetDetailedTransactionList() { datei = _From, datef = _To, terminalid = _terminal, initialrow = _initialrow, finalrow = _finalrow });
            //Funtion Name
            string functionName = "pGetDetailedTransactionList";
            //Llamada 
            Web_Request W_Request = new Web_Request();            
            var response = W_Request.Send(functionName, request);

            //Default Controller

            if (response != null && response != "" && response != "Timeout")
            {
                // Reached only with a non-empty response other than Timeout; in those three cases
                // the list and drawer stay as they were and no message is shown.
                try
                {
                    var data = JsonConvert.DeserializeObject<R_Detailed>(response);
                    int TotalResults = data.d.ItemCount;

                    if (TotalResults > 0)
                    {
                        for (int i = 0; i < TotalResults; i++)
                        {
                             // The numeric skuid becomes a display name through
                             // ServiceNameTraslate; unknown ids give N/D.
                             var serviceName = ServiceNameTraslate.Request(data.d.Items[i].skuid.ToString());
                            // Rows keep the order of the service's items; the fourth constructor
                            // argument is always the literal "0".
                            New_List.Add(new cls_Sales_Details(serviceName, data.d.Items[i].destinationtarget, data.d.Items[i].amount.ToString(), "0", data.d.Items[i].terminaldate,data.d.Items[i].localref.ToString()));
                        }
                    }
                    //LISTVIEW
                    var lwdetails = FindViewById<ListView>(Resource.Id.List_view_Sales_Details);
                    // The new list replaces R_List on the UI thread, so the shown list and printing
                    // never read a list that is being filled.
                    RunOnUiThread(() =>
                    {
                        // Assigning the finished list here, rather than filling R_List in place,
                        // means printing on the UI thread sees either the old list or the complete
                        // new one.
                        R_List = New_List;
                        lwdetails.Adapter = new Adapter_Sales_Details(this, R_List);
                    });
                    //Close Drawer
                    RunOnUiThread(() => mDrawerLayout.CloseDrawer(mLeftDrawer));

                }
                catch (System.Exception ex)
                {
                    // Any failure while parsing or building rows, including fewer Items than
                    // ItemCount, shows the (106) toast and leaves the shown list unchanged.
                    ex.ToString();
                    RunOnUiThread(() => Toast.MakeText(this, "Contacte con servicio al cliente (106)", ToastLength.Long).Show());                    
                }

            }
        }
        #endregion


    }

    public class ServiceNameTraslate
    {
        /// <summary>
        /// Maps eight fixed id strings to display names and anything else, null included, to N/D;
        /// the comparison is exact, so an id with spaces or leading zeros falls to N/D.
        /// </summary>
        public string Request(string CarrierID)
        {

            string ServiceName = null;
            if (CarrierID == "2003")
            {
                ServiceName = "Orange";
            }
            else if (CarrierID == "2005")
            {
                ServiceName = "Claro";
            }
            else if (CarrierID == "2001")
            {
                ServiceName = "Viva";
            }
            else if (CarrierID == "2004")
            {
                ServiceName = "Tricom";
            }
            else if (CarrierID == "2013")
            {
                ServiceName = "Digicel";
            }
            else if (CarrierID == "2002")
            {
                ServiceName = "Moun";
            }
            else if (CarrierID == "2015")
            {
                ServiceName = "Cubasel";
            }
            else if (CarrierID == "2016")
            {
                ServiceName = "NatCom";
            }
            else
            {
                ServiceName = "N/D";
            }

            return ServiceName;

        }
    }
}
