/*
 * Sends a phone top-up. OnCreate fills an operator spinner from the local SQLite menu. Selecting
 * an operator runs Logo, which sets the shared Carrier skuid, prefills the number with the
 * operator prefix and shows the operator's logo. The send button asks for confirmation, then runs
 * Send on a pool thread. Send adds a hash, posts pTopup, stores a successful top-up locally and,
 * when printing is enabled, fetches the ticket from pGetTicket and prints it. Results reach the
 * user through toasts posted with RunOnUiThread.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Ixtetra;
using System.IO;
using Newtonsoft.Json;

namespace Ixtetra
{
	[Activity (Label = "Recargas Telefonicas", 
		Icon = "@drawable/CSQLogo",
		ScreenOrientation = Android.Content.PM.ScreenOrientation.Portrait)]			
	public partial class Rechange : Activity
	{
		private bool EditTextEnable = true;
		private ProgressDialog progressDialog;

		/// <summary>
		/// Set by Logo to the skuid of the selected operator and read by Send as operatorId. It
		/// stays null until a spinner selection has been handled, and Send treats null as a missing
		/// field.
		/// </summary>
		private string Carrier;

		private EditText T_Phone2;
		string[] Menu;

		public class S_TopUpRequest
		{
			public string Result { get; set; }

			public string Mensaje { get; set; }

			public string Balance { get; set; }
		} 

		public struct S_TopUp
		{
			public int Code;
			public string Message;
		}

		/// <summary>
		/// Request body for pTopup. The data sits under a q key, and the public fields of
		/// S_pTopup_Data become its keys.
		/// </summary>
		public class S_pTopup
		{
			public S_pTopup_Data q { get; set; }
		}

		public struct S_pTopup_Data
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
			public string getTicket;
		}		

		//TopupResult

		public class TopupResult
		{
			public string Authorization { get; set; }

			public string DestinationAmount { get; set; }

			public string DestinationCurrency { get; set; }

			public object Ticket { get; set; }

			public int resultCode { get; set; }

			public bool resultCodeSpecified { get; set; }

			public string resultMessage { get; set; }
		}

		/// <summary>
		/// Body for pGetTicket. Send fills it with the same localRef and day as the top-up it just
		/// sent.
		/// </summary>
		public class S_Print
		{
			public string date { get; set; }

			public string localref { get; set; }

			public string terminalid { get; set; }
		}

		public class D
		{
			public string __type { get; set; }

			public TopupResult TopupResult { get; set; }
		}

		/// <summary>
		/// Whole pTopup reply, read as d.TopupResult.
		/// </summary>
		public class R_TopUp
		{
			public D d { get; set; }
		}

		/// <summary>
		/// The pGetTicket reply, whose d holds the ticket text with backslash markers that Send
		/// converts before printing.
		/// </summary>
		public class S_Toprint
		{
			public string d { get; set; }
		}

		protected override void OnCreate (Bundle bundle)
		{
			base.OnCreate (bundle);

			SetContentView (Resource.Layout.pos_rechange);

			ISharedPreferences userDetails = Application.Context.GetSharedPreferences ("UserInfo",  FileCreationMode.Private);

			List<string> items = new List<string>();
			SQL sql = new SQL();
			// The operator list comes from db_sqlnet.db in the personal folder. Spinner positions
			// follow the order in which GetMenu returns rows.
			string path = System.IO.Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal), "db_sqlnet.db");

			foreach(MenuInfo mi in sql.GetMenu(path))
			{
				items.Add (mi.operatorName);
			}

			Spinner spinner = FindViewById<Spinner>(Resource.Id.spnCarrierList);
			spinner.ItemSelected += new EventHandler<AdapterView.ItemSelectedEventArgs>(spinner_ItemSelected);

			var adapter = new ArrayAdapter<string>(this, Android.Resource.Layout.SimpleSpinnerItem, items);
			adapter.SetDropDownViewResource(Android.Resource.Layout.SimpleSpinnerDropDownItem);

			spinner.Adapter = adapter;


			ImageButton btnMenu = FindViewById<ImageButton>(Resource.Id.btnmenu);
			btnMenu.Click += delegate 
			{
				StartActivity(typeof(Main_Menu));
			};

			Android.Widget.Button btnSend = FindViewById<Android.Widget.Button>(Resource.Id.btnSend);

			// Builds a confirmation dialog showing the operator name and the typed values. Only
			// Enviar starts the request, on a pool thread behind a progress dialog.
			btnSend.Click += delegate 
			{
				EditText _Phone = FindViewById<EditText>(Resource.Id.txtPhone);
				EditText _amount = FindViewById<EditText>(Resource.Id.ddlCarrier);

				string _T_Phone = _Phone.Text;
				string _T_amount = _amount.Text;

				ServiceNameTraslate sn = new ServiceNameTraslate();
				string carrierName = sn.Request(Carrier);

				AlertDialog.Builder alertDialog = new AlertDialog.Builder(this);
				alertDialog.SetTitle("Telefonica:" + carrierName);
				alertDialog.SetMessage("Telefono: " + _T_Phone + "\nMonto: " + _T_amount);

				alertDialog.SetPositiveButton("Enviar", (senderAlert, args) => {
					progressDialog = ProgressDialog.Show(this, "Espere Por Favor...", "Enviando...", true);

					Task.Run(() => {
						Send();
						progressDialog.Dismiss();
					});

				});

				alertDialog.SetNegativeButton("Cancelar", (senderAlert, args) => {
				});			

				RunOnUiThread(() => alertDialog.Show());

			};
		}



		private void spinner_ItemSelected(object sender, Android.Widget.AdapterView.ItemSelectedEventArgs e)
		{
			string SelectedFromList = Convert.ToString(e.Position);
			Logo(SelectedFromList);
		}

		/// <summary>
		/// Maps a spinner position back to a menu row by walking GetMenu in order and counting.
		/// This only holds while GetMenu returns rows in the same order as when the spinner was
		/// filled. A position past the end leaves Carrier unchanged and Prefix empty.
		/// </summary>
		private void Logo(string Carrier_Select)
		{
			Android.Widget.ImageView img = (ImageView)FindViewById(Resource.Id.img_carrier);


			int pos = System.Int32.Parse(Carrier_Select);

			string Prefix = "";
			SQL sql = new SQL();
			string path = System.IO.Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal), "db_sqlnet.db");

			IEnumerable<MenuInfo> SQLquery = sql.GetMenu(path);

			int Count = 0;

			foreach(MenuInfo mi in SQLquery)
			{
				if(Count == pos)
				{
					Carrier = mi.skuid.ToString();
					Prefix = mi.prefix;
				}

				Count++;
			}

			EditText _Phone = FindViewById<EditText>(Resource.Id.txtPhone);

			// Replaces the typed number with the operator prefix and puts the cursor after it, so
			// the user types only the rest.
			_Phone.Text = Prefix;
			_Phone.RequestFocus();
			_Phone.SetSelection(Prefix.Length);

			// The logo file is named prod plus the skuid, e.g. prod12.jpg, in the folder FTP_Client saves
			// it to; if the file is absent the decoded bitmap is null.
			Bitmap bitmap = BitmapFactory.DecodeFile(System.IO.Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.MyPictures), "prod" + Carrier + ".jpg"));
			img.SetImageBitmap(bitmap);
		}

		/// <summary>
		/// Used for server error messages: a long toast with the pos_toast layout carrying the
		/// given text.
		/// </summary>
		void ShowMessage(string message)
		{
			View layout = LayoutInflater.Inflate(Resource.Layout.pos_toast, null);
			ImageView image = layout.FindViewById<ImageView>(Resource.Id.image);
			TextView text = layout.FindViewById<TextView>(Resource.Id.text);
			text.Text = message;

			Toast toast = new Toast(this);
			toast.Duration = ToastLength.Long;
			toast.View = layout;
			toast.Show();
		}

		private void HideProgress()
		{
			progressDialog.Hide();
		}

		private void ShowFieldsEmpty()
		{
			Toast.MakeText(this, "Uno o mas campos estan vacios", ToastLength.Long).Show();		
		}

		private void ShowTopUpSent()
		{
			Toast.MakeText(this, "Recarga enviada satisfactoriamente", ToastLength.Long).Show();	
		}

		private void ShowTopUpNotSent()
		{
			Toast.MakeText(this, "Recarga No Enviada", ToastLength.Long).Show();		
		}

		private void ShowTryAgain()
		{
			Toast.MakeText(this, "Intent De Nuevo", ToastLength.Long).Show();
		}

		//Send the Top-Up of the fields to the Web Service; runs off the UI thread
		private void Send()
		{
			// The fields are read again here. An empty phone or amount, or no operator chosen,
			// stops before any network call.
			EditText _Phone = FindViewById<EditText>(Resource.Id.txtPhone);
			EditText _amount = FindViewById<EditText>(Resource.Id.ddlCarrier);
			string _T_Phone = _Phone.Text;
			string _T_amount = _amount.Text;

			if (_T_Phone == "" || _T_amount == "" || Carrier == null) {
				RunOnUiThread(() => ShowFieldsEmpty());
				return;
			}

			ISharedPreferences Settings = Application.Context.GetSharedPreferences("UserInfo", FileCreationMode.Private);
			GetMD5 md5 = new GetMD5();
			DateTime DateTimeNow = System.DateTime.Now;
			string UserName = Settings.GetString("UserName", "");
			string Password = Settings.GetString("Password", "");
			string Key = Settings.GetString("_Key", "");
			string _terminal = Settings.GetString("_terminal", "");

			// Built from the month without padding, then the day and time, so a one-digit month
			// gives nine characters and a two-digit month ten. The same localRef feeds the hash,
			// the stored transaction and the ticket request.
			string localRef = DateTimeNow.ToString("MddHHmmss");
			string date = DateTimeNow.ToString("ddMMyyyy");

			// The hash comes from GetMD5 over user name, localRef, password and key. The amount
			// gets two zeros appended as text, so 50 is sent as 5000. getTicket is false here and
			// the ticket is fetched separately afterwards.
			S_pTopup pTopup = new S_pTopup {
				q = new S_pTopup_Data {
					user = UserName,
					password = Password,
					terminal = _terminal,
					hash = md5.Request(UserName, localRef, Password, Key),
					localRef = localRef,
					date = date,
					time = DateTimeNow.ToString("HHmmss"),
					MSISDNDestination = _T_Phone,
					operatorId = Carrier,
					amount = _T_amount + "00",
					getTicket = "false"
				}
			};

			Web_Request WR = new Web_Request();
			string Response = WR.Send("pTopup", JsonConvert.SerializeObject(pTopup));

			// Timeout, an empty string and ConnectFailure are the only results not parsed as JSON.
			// Timeout asks the user to try again, and the other two report the top-up as not sent.
			if (Response == "Timeout") {
				RunOnUiThread(() => ShowTryAgain());
			} else if (Response == "" || Response == "ConnectFailure") {
				RunOnUiThread(() => ShowTopUpNotSent());
			} else {
				R_TopUp m = JsonConvert.DeserializeObject<R_TopUp>(Response);
				// Only resultCode 20 takes the success path: the top-up is stored locally with a
				// sortable timestamp and a success toast is shown. Any other code shows the
				// server's resultMessage.
				if (m.d.TopupResult.resultCode == 20) {
					SQL sql = new SQL();
					string path = System.IO.Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal), "db_sqlnet.db");
					sql.insertTransaction(_T_Phone, Carrier, _T_amount, localRef, date, DateTimeSQLite(DateTimeNow), path);
					RunOnUiThread(() => ShowTopUpSent());

					// The ticket is requested and printed only when print_enable is "1".
					if (Settings.GetString("print_enable", "") == "1") {
						S_Print PGetTicket = new S_Print {
							date = DateTimeNow.ToString("yyyy-MM-dd"),
							localref = localRef,
							terminalid = _terminal
						};
						string Ticket = WR.Send("pGetTicket", JsonConvert.SerializeObject(PGetTicket));

						string stringToprint = JsonConvert.DeserializeObject<S_Toprint>(Ticket).d;
						// Literal backslash-n pairs become real newlines. Replace is
						// case-sensitive, so \B and \b get different control sequences. The \C and
						// \c markers are removed, and a closing sequence is appended after the
						// text.
						stringToprint = stringToprint.Replace(@"\n", "\n");
						stringToprint = stringToprint.Replace(@"\B", "\x1B" + "E" + "\x01");
						stringToprint = stringToprint.Replace(@"\b", "\x1B" + "E" + "\x00");
						stringToprint = stringToprint.Replace(@"\C", string.Empty);
						stringToprint = stringToprint.Replace(@"\c", string.Empty);
						stringToprint += "\x1B" + "d" + "\x04";

						Print Pt = new Print();
						Pt.Send(Settings.GetString("print_name", ""), stringToprint);
					}
				} else {
					RunOnUiThread(() => ShowMessage(m.d.TopupResult.resultMessage));
				}
			}
		}

		private string DateTimeSQLite(DateTime datetime)
		{
			// Fixed widths, so stored dates sort as text: 5 Mar 2024 09:07:03.045 becomes 2024-03-05 09:07:03.045.
			string dateTimeFormat = string.Format("{0:0000}-{1:00}-{2:00} {3:00}:{4:00}:{5:00}.{6:000}",
				datetime.Year,
				datetime.Month,
				datetime.Day,
				datetime.Hour,
				datetime.Minute,
				datetime.Second,
				datetime.Millisecond);
			return dateTimeFormat;
		}
	
	
	}
}
