/*
 * Holds the shared parts of the point-of-sale screens: a shopping row and its list adapter, three
 * drawer toggles that retitle the action bar, a Bluetooth printer sender, an SDK-level lookup, an
 * MD5 request signer, and the SQLite layer with its UserInfo and Transaction row types. Printing
 * runs in a fixed order on one Print instance: findBT checks that the adapter exists and is
 * enabled, OpenConnection connects an RFCOMM socket to the paired device with the given name,
 * SendData writes the bytes, and CloseConnection closes the socket, all through that instance's
 * fields. Every SQL method opens its own connection on the given path, runs its statements and
 * disposes the connection on both success and SQLiteException, so no connection is shared between
 * calls. SQLite errors come back as message strings, -1 or null, or are swallowed by the void
 * methods.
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
using System.IO;
using Newtonsoft.Json;
using System.Globalization;
using Android;
using System.Runtime.Remoting;
using Android.Graphics;
using SQLite;
using Android.Bluetooth;
using Java.Util;
using Android.Hardware.Fingerprints;
using Java.Lang;
using Android.Views.Accessibility;
using ActionBarDrawerToggle = Android.Support.V4.App.ActionBarDrawerToggle;


namespace Ixtetra
{
    //Base Class
    public class cls_Shopping
    {
        //Variables
        string _id;
        string _amount;
        string _date;
        string _type;
        string _skuid;
        string _name;

        /// <summary>
        /// Stores the six values as given; all are strings, so Amount is only parsed when the
        /// adapter formats it.
        /// </summary>
        public cls_Shopping(string id, string amount, string date, string type, string skuid, string name)
        {
            _id = id;
            _amount = amount;
            _date = date;
            _type = type;
            _skuid = skuid;
            _name = name;
        }
        //Propiedades
        public string ID
        {
            get
            {
                return _id;
            }
            set
            {
                _id = value;
            }
        }

        public string Amount
        {
            get
            {
                return _amount;
            }
            set
            {
                _amount = value;
            }
        }
        public string Date
        {
            get
            {
                return _date;
            }
            set
            {
                _date = value;
            }
        }
        public string Type
        {
            get
            {
                return _type;
            }
            set
            {
                _type = value;
            }
        }
        public string skuid
        {
            get
            {
                return _skuid;
            }
            set
            {
                _skuid = value;
            }
        }
        public string Name
        {
            get
            {
                return _name;
            }
            set
            {
                _name = value;
            }
        }
    }

    //List Adapter
    public class Adapter_Shopping : BaseAdapter<cls_Shopping>
    {
        /// <summary>
        /// The caller's list itself is kept, not a copy, and rows are shown in its order.
        /// </summary>
        List<cls_Shopping> items;
        Activity context;
        public Adapter_Shopping(Activity context, List<cls_Shopping> items)
        {
            this.context = context;
            this.items = items;

        }
        /// <summary>
        /// The row position doubles as the item id, so an id belongs to a position rather than to a
        /// particular purchase.
        /// </summary>
        public override long GetItemId(int position)
        {
            return position;
        }
        /// <summary>
        /// Reuses convertView when the ListView recycles a row and inflates Layout_List_Shopping
        /// only when there is none, then fills in the service name and the formatted amount.
        /// </summary>
        public override View GetView(int position, View convertView, ViewGroup parent)
        {


            var item = items[position];
            View view = convertView;            

            if (view == null)
            {
                view = context.LayoutInflater.Inflate(Resource.Layout.Layout_List_Shopping, null);
            }
            #region Amount
            //Monto
            System.Globalization.CultureInfo ci = new System.Globalization.CultureInfo("es-DO");
            double double_amount_view = System.Convert.ToDouble(item.Amount);
            // The {0:c} currency format takes es-DO's currency symbol and separators, so the shown
            // text follows that culture whatever the device language is.
            string string_amount_view = string.Format(ci, "{0:c}", double_amount_view);
            #endregion

            view.FindViewById<TextView>(Resource.Id.txtShoppingService).Text = item.Name;            
            view.FindViewById<TextView>(Resource.Id.txtShoppingAmount).Text = string_amount_view;

            return view;
        }
        public override int Count
        {
            get { return items.Count; }
        }

        public override cls_Shopping this[int index]
        {
            get { return items[index]; }
        }
    }

    /// <summary>
    /// Ties the action bar's drawer icon to the drawer and switches the title between an options
    /// title while open and the screen's title once closed.
    /// </summary>
    public class Pos_Sales_Details_DrawerToggle : ActionBarDrawerToggle
    {
        //Actionbar
        private Activity mActivity;

        public Pos_Sales_Details_DrawerToggle(Activity activity, DrawerLayout drawerLayout, int imageResource, int openDrawerDesc, int closeDrawerDesc)
            : base(activity, drawerLayout, imageResource, openDrawerDesc, closeDrawerDesc)
        {
            mActivity = activity;
        }

        public override void OnDrawerOpened(View drawerView)
        {
            // Only a drawer whose Tag is the boxed int 0 is handled; any other drawer is ignored,
            // and a Tag that is null or not an int makes the cast throw.
            if ((int)drawerView.Tag == 0)
            {
                base.OnDrawerOpened(drawerView);
                mActivity.ActionBar.Title = "Opciones";
            }
        }

        public override void OnDrawerClosed(View drawerView)
        {
            if ((int)drawerView.Tag == 0)
            {
                base.OnDrawerClosed(drawerView);
                mActivity.ActionBar.Title = "Ventas Detalladas";
            }
        }

        public override void OnDrawerSlide(View drawerView, float slideOffset)
        {

            // Passing the slide on only for the tagged drawer keeps the toggle icon's animation
            // tied to that drawer alone.
            if ((int)drawerView.Tag == 0)
            {
                base.OnDrawerSlide(drawerView, slideOffset);
            }

        }
    }

    /// <summary>
    /// Same tag-0 handling as Pos_Sales_Details_DrawerToggle; only the title shown once the drawer
    /// closes differs.
    /// </summary>
    public class Pos_Shopping_DrawerToggle : ActionBarDrawerToggle
    {
        //Actionbar
        private Activity mActivity;

        public Pos_Shopping_DrawerToggle(Activity activity, DrawerLayout drawerLayout, int imageResource, int openDrawerDesc, int closeDrawerDesc)
            : base(activity, drawerLayout, imageResource, openDrawerDesc, closeDrawerDesc)
        {
            mActivity = activity;
        }

        public override void OnDrawerOpened(View drawerView)
        {
            if ((int)drawerView.Tag == 0)
            {
                base.OnDrawerOpened(drawerView);
                mActivity.ActionBar.Title = "Opciones";
            }
        }

        public override void OnDrawerClosed(View drawerView)
        {
            if ((int)drawerView.Tag == 0)
            {
                base.OnDrawerClosed(drawerView);
                mActivity.ActionBar.Title = "Reportes Ventas Resumidas";
            }
        }

        public override void OnDrawerSlide(View drawerView, float slideOffset)
        {

            if ((int)drawerView.Tag == 0)
            {
                base.OnDrawerSlide(drawerView, slideOffset);
            }

        }
    }

    /// <summary>
    /// Same tag-0 handling as the other two toggles, with its own closed title.
    /// </summary>
    public class Pos_Sales_Resum_DrawerToggle: ActionBarDrawerToggle
    {
        //Actionbar
        private Activity mActivity;

        public Pos_Sales_Resum_DrawerToggle(Activity activity, DrawerLayout drawerLayout, int imageResource, int openDrawerDesc, int closeDrawerDesc)
            : base(activity, drawerLayout, imageResource, openDrawerDesc, closeDrawerDesc)
        {
            mActivity = activity;
        }

        public override void OnDrawerOpened(View drawerView)
        {
            if ((int)drawerView.Tag == 0)
            {
                base.OnDrawerOpened(drawerView);
                mActivity.ActionBar.Title = "Opciones";
            }
        }

        public override void OnDrawerClosed(View drawerView)
        {
            if ((int)drawerView.Tag == 0){
                base.OnDrawerClosed(drawerView);
                mActivity.ActionBar.Title = "Ventas Resumidas";
            }            
        }

        public override void OnDrawerSlide(View drawerView, float slideOffset)
        {

            if ((int)drawerView.Tag == 0)
            {
                base.OnDrawerSlide(drawerView, slideOffset);
            }

        }
    }

    /// <summary>
    /// One instance carries the adapter, device and socket of a print job in its fields, which each
    /// call overwrites, so it serves one job at a time.
    /// </summary>
    public class Print
    {
        /// <summary>
        /// Receives the message of the last IOException from SendData or CloseConnection.
        /// </summary>
        string Result = "0";
        //Variables
        const string UuidSerialPortProfile = "00001101-0000-1000-8000-00805f9b34fb";
        BluetoothSocket mSocket;
        System.IO.Stream mStream;
        BluetoothAdapter mBluetoothAdapter;
        BluetoothDevice mDevice;
        Java.IO.OutputStream mOutputStream;
        Java.IO.InputStream mInputStream;
        Java.IO.BufferedReader reader;
        Java.IO.InputStreamReader mReader;

        System.Threading.Thread workerThread;
        byte[] readBuffer;
        int readBufferPosition;
        int counter;
        volatile bool stopWorker;

        public Print()
        {
            reader = null;
        }

        /// <summary>
        /// Sends text whose characters are one byte each, printer control characters included.
        /// </summary>
        public void Send(string PrintName, string data)
        {
            // Latin1 maps each char from 0 to 255 to the byte of the same value, so control
            // characters built with \x escapes reach the printer unchanged.
            PrintBytes(PrintName, System.Text.Encoding.Latin1.GetBytes(data));
        }
        /// <summary>
        /// Parses the serial-port-profile UUID constant that the RFCOMM socket is opened with.
        /// </summary>
        private UUID getUUIDfromString()
        {
            return UUID.FromString(UuidSerialPortProfile);
        }

        /// <summary>
        /// Stops silently when Bluetooth is missing or off, or when no paired device of that name
        /// connects; the caller learns of neither case.
        /// </summary>
        public async Task PrintBytes(string PrintName, byte[] data)
        {
            if (findBT() == 1)
            {                
                if (OpenConnection(PrintName) == 1)
                {

                    SendData(data);
                    CloseConnection();
                }
            }
        }

        /// <summary>
        /// Returns 1 only when the default adapter exists and is enabled, 0 otherwise, and leaves
        /// the adapter in mBluetoothAdapter.
        /// </summary>
        public int findBT()
        {
            int successfulOpen = 0;
            try
            {
                mBluetoothAdapter = BluetoothAdapter.DefaultAdapter;
                if (mBluetoothAdapter == null)
                {
                    successfulOpen = 0;
                }
                else if (!mBluetoothAdapter.IsEnabled)
                {
                    successfulOpen = 0;
                }
                else
                {
                    successfulOpen = 1;
                }

                return successfulOpen;

            }
            catch (ArgumentNullException ea)
            {
               return 0;
            }
        }

        // Open the connection with the printer databing paired
        public int OpenConnection(string PrinterName)
        {
            int successfulOpen= 0;
            mBluetoothAdapter = BluetoothAdapter.DefaultAdapter;
            // Only paired devices are searched, so a printer that is not paired leaves the result
            // at 0.
            var bondedDevices = mBluetoothAdapter.BondedDevices;
            foreach (var device in bondedDevices)
            {
                // The device name is trimmed but PrinterName is not, so the stored printer name
                // must match exactly without surrounding spaces.
                if (device.Name.Trim() == PrinterName)
                {

                    mSocket = device.CreateRfcommSocketToServiceRecord(getUUIDfromString());

                    try
                    {
                        // Connect blocks the calling thread until the link is up or fails with an
                        // IOException, which the catch turns into a 0 result after closing the
                        // socket.
                        mSocket.Connect();

                        mStream = mSocket.InputStream;
                        mReader = new Java.IO.InputStreamReader(mStream);
                        reader = new Java.IO.BufferedReader(mReader);

                        beginListenForData();
                        successfulOpen = 1;
                    }
                    catch (Java.IO.IOException e)
                    {
                        stopWorker = true;
                        mSocket.Close();
                        successfulOpen = 0;
                    }
                }
            }

            // When several paired devices match, the result and mSocket reflect the last one
            // tried.
            return successfulOpen;
        }

        void beginListenForData()
        {
      
        }

        //This will send data to be printed by the bluetooth printer
        public void SendData(byte[] data)
        {
            // Writes the whole array in one call on the socket that OpenConnection opened; an
            // IOException is stored in Result and not rethrown.
            try
            {
                //write 
                mSocket.OutputStream.Write(data, 0, data.Length);
            }
            catch (Java.IO.IOException e)
            {
                Result = "Failed to connect: {0}" + e.Message;
            }

        }

        public void CloseConnection()
        {
            // An IOException while closing is stored in Result instead of being thrown to the
            // caller.
            try
            {
                //close the serial port
                
                stopWorker = true;
                mSocket.Close();
            }
            catch (Java.IO.IOException e)
            {
                Result = "Failed to Close: {0}" + e.Message;
            }
        }

    }

    public class SdkName
    {
        /// <summary>
        /// Returns Build.VERSION.Sdk, the API level as text, which callers convert to an int; after
        /// ExecutionEngineException it returns the empty string.
        /// </summary>
        public string find()
        {
            string result = string.Empty;
            try
            {
                result = Android.OS.Build.VERSION.Sdk;
                return result;
            }
            catch (ExecutionEngineException e)
            {
                return result;
            }
        }
    }

    class GetMD5
    {
        public string Request(string _user,string _localref, string _password, string _Key)
        {
            // Concatenates user, localref, password, localref again and key in that order;
            // changing the order or dropping the repeated localref changes every result.
            string str = _user + _localref + _password + _localref+ _Key;
            System.Security.Cryptography.MD5CryptoServiceProvider md5 = new System.Security.Cryptography.MD5CryptoServiceProvider();
            // ASCII encoding turns any non-ASCII character into '?' before hashing.
            byte[] bs = System.Text.Encoding.ASCII.GetBytes(str);
            bs = md5.ComputeHash(bs);
            System.Text.StringBuilder s = new System.Text.StringBuilder();
            // The 16 hash bytes become 32 hex digits, lowercase from x2 and then uppercased, so
            // the result is always 32 characters of 0-9 and A-F.
            foreach (byte b in bs)
            { s.Append(b.ToString("x2")); }
           return s.ToString().ToUpper();

        }
    }

    /// <summary>
    /// Row type for the Transaction table; its name is an SQL keyword, which is why the raw
    /// statements below write it as [Transaction].
    /// </summary>
    public class Transaction
    {
        public string MSISDN { get; set; }
        public string operatorId { get; set; }
        public string amount { get; set; }
        public string originalOpReference { get; set; }
        public string originalOpDate { get; set; }
        public DateTime date { get; set; }
        /// <summary>
        /// New rows get '0' from insertTransaction; MarkReversedTransaction sets it to 1, and
        /// GetReverseOption returns only rows where it is still 0.
        /// </summary>
        public bool reversed { get; set; }

        public override string ToString()
        {
            return string.Format("[Transaction:  MSISDN={0}, operatorId={1},amount={2}, originalOpReference={3}, originalOpDate={4}, date={5}, reversed={6}]", MSISDN, operatorId, amount,originalOpReference, originalOpDate, date, reversed);
        }
    }

    /// <summary>
    /// Holds login data and printer settings for a terminal, all as strings.
    /// </summary>
    public class UserInfo
    {
        /// <summary>
        /// As the primary key, terminal is what Update in insertUserInfo uses to find the row to
        /// change, so there is at most one row per terminal.
        /// </summary>
        [PrimaryKey]
        public string terminal { get; set; }
        public string username { get; set; }
        public string password { get; set; }
        public string key { get; set; }
        public string pwd_in_screensaver { get; set; }
        public string special_functions_pwd { get; set; }
        public string ip { get; set; }
        public string sim_card { get; set; }
        public string print_enable { get; set; }
        public string print_name { get; set; }
        
        public override string ToString()
        {
            return string.Format("[UserInfo: terminal={0},username={1}, password={2}, key={3}, pwd_in_screensaver={4},special_functions_pwd={5}, ip={6}, sim_card={7}, print_enable={8}, print_name={9}]", terminal, username, password, key, pwd_in_screensaver, special_functions_pwd, ip, sim_card, print_enable, print_name);
        }
    }

    public class SQL
    {
        //Create Database
        public string createDatabase(string path)
        {
            // Each call opens its own connection on path; the second argument is sqlite-net's
            // storeDateTimeAsTicks flag.
            var connection = new SQLiteConnection(path, true);
            try
            {
                // CreateTable adds missing tables and columns and keeps existing ones with their
                // rows, so repeated calls keep stored data.
                connection.CreateTable<UserInfo>();
                connection.CreateTable<Transaction>();
                connection.CreateTable<MenuInfo>();
                connection.Dispose();
                return "Database created";
            }
            catch (SQLiteException ex)
            {
                connection.Dispose();
                return ex.Message;
            }
        }

        //Insert Login info
        public string insertUserInfo(UserInfo data,string path)
        {
            var connection = new SQLiteConnection(path, true);
            try
            {
                // Updates the terminal's row, and inserts it when there is none yet.
                if (connection.Update(data) == 0)
                    connection.Insert(data);
                connection.Dispose();
                return "Single data file inserted or updated";
            }
            catch (SQLiteException ex)
            {
                connection.Dispose();
                return ex.Message;
            }
        }

        //Insert Menu info
        public string insertMenuInfo(MenuInfo data, string path)
        {
            var connection = new SQLiteConnection(path, true);
            try
            {
                // Same update-then-insert as insertUserInfo; which row Update matches depends on
                // MenuInfo's primary key.
                if (connection.Update(data) == 0)
                    connection.Insert(data);
                connection.Dispose();
                return "Single data file inserted or updated";
            }
            catch (SQLiteException ex)
            {
                connection.Dispose();
                return ex.Message;
            }
        }

        //Insert Transaction
        public string insertTransaction(string MSISDN, string operatorId, string amount, string originalOpReference, string originalOpDate, string date, string path)
        {
            var connection = new SQLiteConnection(path, true);
            try
            {
                // The seven values are positional, so they must line up with the table's column
                // order; the literal '0' makes every new sale start as not reversed.
                string statement = "INSERT INTO [Transaction] VALUES (?, ?, ?, ?, ?, ?,'0')";
                connection.ExecuteScalar<int>(statement, MSISDN, operatorId, amount, originalOpReference, originalOpDate, date);
                connection.Dispose();
                return "Single data file inserted or updated";
            }
            catch (SQLiteException ex)
            {
                connection.Dispose();
                return ex.Message;
            }
        }

        //Number of record in SQLite
        public int findNumberRecords(string path)
        {
            var connection = new SQLiteConnection(path, true);
            try
            {
                // Counts UserInfo rows; -1 on SQLiteException, such as when the table does not
                // exist yet, lets callers tell a failed query from an empty table (0).
                int RecordCount = connection.ExecuteScalar<int>("SELECT Count(*) FROM UserInfo");
                connection.Dispose();
                return RecordCount;
            }
            catch (SQLiteException ex)
            {
                connection.Dispose();
                return -1;
            }
        }

        //select * from username
        public IEnumerable<UserInfo> GetUsersByScreensaverPassword(string path,string Password)
        {
            var connection = new SQLiteConnection(path, true);
            try
            {
                // Password is bound as a parameter, and the returned list is filled before
                // Dispose, so it stays usable after the connection closes; an empty list means no
                // match, null means the query failed.
                var getList = connection.Query<UserInfo>("SELECT * FROM [UserInfo] WHERE [pwd_in_screensaver] = ?", Password);
                connection.Dispose();
                return getList;
            }
            catch (SQLiteException ex)
            {
                connection.Dispose();
                return null;
            }
        }

        public IEnumerable<MenuInfo> GetMenu(string path)
        {
            var connection = new SQLiteConnection(path, true);
            try
            {
                // Rows come back grouped by categoryid and, within each category, in ascending
                // position.
                var getList = connection.Query<MenuInfo>("SELECT * FROM [MenuInfo] order by categoryid,position ASC ");
                connection.Dispose();
                return getList;
            }
            catch (SQLiteException ex)
            {
                connection.Dispose();
                return null;
            }
        }

        //Delete old sales records
        public IEnumerable<Transaction> DeleteOldTransaction(string path, string Delete_Date)
        {
            var connection = new SQLiteConnection(path, true);
            try
            {
                // A DELETE yields no result rows, so on success the returned list is empty; null
                // means an SQLiteException occurred.
                var statement = "DELETE FROM [Transaction] WHERE date <= ?";
                var getList = connection.Query<Transaction>(statement, Delete_Date);
                connection.Dispose();
                return getList;
            }
            catch (SQLiteException ex)
            {
                var message = ex.Message;
                connection.Dispose();
                return null;
            }
        }

        //from SQLite
        public IEnumerable<Transaction> GetReverseOption(string path, string Date_from,string Date_to)
        {
            var connection = new SQLiteConnection(path, true);
            try
            {
                // BETWEEN includes both bounds, so equal Date_from and Date_to return the rows
                // whose date equals that value.
                var statement = "SELECT * FROM [Transaction] WHERE reversed=0 AND  date BETWEEN ? AND ? ";
                var getList = connection.Query<Transaction>(statement, Date_from, Date_to);
                connection.Dispose();
                return getList;
            }
            catch (SQLiteException ex)
            {
                connection.Dispose();
                return null;
            }
        }

        //Truncat Table 
        public void truncateTable(string path)
        {
            var connection = new SQLiteConnection(path, true);

            try
            {                
                // The drops run in this order and the first failure jumps to the catch, so a
                // missing UserInfo table leaves the other two in place; createDatabase builds them
                // again.
                connection.ExecuteScalar<int>("DROP TABLE  UserInfo");
                connection.ExecuteScalar<int>("DROP TABLE  [Transaction]");
                connection.ExecuteScalar<int>("DROP TABLE  [MenuInfo]");
                connection.Dispose();
            }
            catch (SQLiteException e)
            {
                connection.Dispose();
            }
        }

        //Delete sales Transaction (Mark for reverse)
        public void MarkReversedTransaction(string path, int originalOpReference)
        {
            var connection = new SQLiteConnection(path, true);
            try
            {
                // The int is embedded as quoted text and compared with the stored
                // originalOpReference as a string, so 42 matches '42' but not '042'.
                var statement = "UPDATE [Transaction] Set reversed= 1 where originalOpReference='" + originalOpReference + "'";
                connection.ExecuteScalar<int>(statement);
                connection.Dispose();
            }
            catch (SQLiteException error)
            {
                connection.Dispose();
                error.ToString();
            }
        }

        //Delete old sales records
        public void ClearOldTransaction(string path, string Date)
        {
            var connection = new SQLiteConnection(path, true);
            try
            {
                // Same deletion as DeleteOldTransaction but returns nothing; an SQLiteException is
                // swallowed.
                var statement = "DELETE FROM [Transaction] WHERE date<= ?";
                connection.ExecuteScalar<int>(statement, Date);
                connection.Dispose();
            }
            catch (SQLiteException e)
            {
                connection.Dispose();
            }
        }
    }
}
