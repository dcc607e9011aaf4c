/*
 * Shows a per-operator sales summary for one day and terminal. OnCreate sets the day to today and
 * builds a drawer whose entries pick the date, refresh or close the drawer. It then starts call,
 * which shows a progress dialog and runs View_Report on a background task. View_Report posts the
 * date and stored terminal id as JSON, turns each returned item into a summary row, appends a
 * TOTAL row and hands the list to Adapter_Sales_Resum on the UI thread. Picking a date only
 * updates Date and the drawer label; the new day is fetched on the next Refresh.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

using Android.App;
using Android.Content;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Android.OS;

using Android.Support.V4.App;
using Android.Support.V4.Widget;

using Android.Content.PM;
using Newtonsoft.Json;
using Android.Text;
using System.Globalization;
using Java.Text;
using Java.Util;
using Android.Views.InputMethods;
using Android.Graphics;

namespace Ixtetra
{
	/// <summary>
	/// One item of the grouped-transaction reply; Json.NET matches JSON keys to these property
	/// names, so _operator reads a key that has the leading underscore.
	/// </summary>
	public class Item
	{
		public int terminalid { get; set; }
		public int skuid { get; set; }
		public string _operator { get; set; }
		public int txnum { get; set; }
		public double txsum { get; set; }
	}

	public class D
	{
		public string __type { get; set; }
		public int ItemCount { get; set; }
		public List<Item> Items { get; set; }
		public int resultCode { get; set; }
		public object resultMessage { get; set; }
	}

	/// <summary>
	/// Reply envelope: the service wraps its result in a "d" object, so every field is read through
	/// RootObject.d.
	/// </summary>
	public class RootObject
	{
		public D d { get; set; }
	}

	[Activity(Label = "Ventas Resumidas", ScreenOrientation = ScreenOrientation.Portrait, Icon = "@drawable/CSQLogo")]
	public class R_Sales_Resum : Activity
	{
		private DrawerLayout mDrawerLayout;
		private ArrayAdapter mLeftAdapter;
		private ListView mLeftDrawer;
		private ActionBarDrawerToggle mDrawerToggle;

		private List<string> mLeftItems = new List<string>();
		private List<cls_Sale_Resum> R_List = new List<cls_Sale_Resum>();
		ProgressDialog progressDialog;

		// Supporting
		private static CultureInfo esES = new CultureInfo("es-ES");
		private static Java.Text.DateFormat dateFormat = new Java.Text.SimpleDateFormat("yyyy-MM-dd");
		private static Java.Util.Date date = new Java.Util.Date();
		/// <summary>
		/// Selected day; Date and To hold it as yyyy-MM-dd text for the request and the drawer
		/// labels.
		/// </summary>
		private DateTime _date;
		string Date;
		string To;
		/// <summary>
		/// Drawer labels: index 0 shows the date, 1 refreshes and 2 closes, matching the positions
		/// tested in the ItemClick handler.
		/// </summary>
		string[] items;

		public class S_Sales_Resum
		{
			public string Beneficios { get; set; }
			public string Telefonica { get; set; }
			public string Ventas { get; set; }
		}

		protected override void OnCreate(Bundle bundle)
		{
			base.OnCreate (bundle);

			// Create your application here
			_date = DateTime.Today;
			Date = _date.ToString("yyyy-MM-dd", esES);
			To = _date.ToString("yyyy-MM-dd", esES);
			SetContentView (Resource.Layout.R_Sales_Resum);

			mDrawerLayout = FindViewById<DrawerLayout>(Resource.Id.drawerLayout);
			mLeftDrawer = FindViewById<ListView>(Resource.Id.leftLeftDrawer);
			items = new string[] { "Fecha: " + Date, "Refrescar", "Cerrar" };
			mDrawerToggle = new Pos_Sales_Resum_DrawerToggle (
				this,
				mDrawerLayout,
				Resource.Drawable.navigation_drawer,
				Resource.String.drawer_open,
				Resource.String.drawer_close
			);

			// Set the adapter for the list view
			mLeftAdapter = new ArrayAdapter < String > (this, Android.Resource.Layout.SimpleListItem1, items);
			mLeftDrawer.Adapter = mLeftAdapter;

			SdkName sdkname_find = new SdkName();
			// At API level 11 or above the action bar toggle drives the drawer and the custom menu
			// button is hidden; on older levels the button stays visible and opens the drawer when
			// clicked.
			int Version_SDK = Convert.ToInt32 (sdkname_find.find ());
			Android.Widget.Button Menu_Button = FindViewById<Button> (Resource.Id.ABMenu);
			if (Version_SDK >= 11) {
				mDrawerLayout.SetDrawerListener (mDrawerToggle);
				ActionBar.SetDisplayHomeAsUpEnabled (true);
				ActionBar.SetHomeButtonEnabled (true);
				ActionBar.SetDisplayShowTitleEnabled (true);
				Menu_Button.Visibility = (ViewStates.Invisible);
			}

			Menu_Button.Click += delegate {
				mDrawerLayout.OpenDrawer (mLeftDrawer);
			};

			FindViewById<ImageButton>(Resource.Id.Report_Back).Click += delegate 
			{
				StartActivity(typeof(Main_Reports));
			};

			FindViewById<ListView> (Resource.Id.leftLeftDrawer).ItemClick += (sender, e) => 
			{
				var drawerItems = e.Position.ToString();
				if (drawerItems == "0")
				{
					ShowDialog (0);
				}
				else if (drawerItems == "1")
				{
					Refresh();
				}
				else if (drawerItems == "2")
				{
					mDrawerLayout.CloseDrawer (mLeftDrawer);
				}
			};

			call (Date);
		}

		//Refresh
		private void Refresh()
		{
			call (Date);
		}
		/// <summary>
		/// Syncs the drawer indicator with the drawer state once the activity is set up, as
		/// ActionBarDrawerToggle expects.
		/// </summary>
		protected override void OnPostCreate(Bundle savedInstanceState) 
		{
			base.OnPostCreate(savedInstanceState);
			mDrawerToggle.SyncState();
		}

		public override bool OnOptionsItemSelected(IMenuItem item) 
		{
			if (mDrawerToggle.OnOptionsItemSelected(item)) 
			{
				return true;
			}
			return base.OnOptionsItemSelected(item);
		}

		//Calendar
		protected override Dialog OnCreateDialog(int id)
		{
			if (id == 0)
			{
				// DatePickerDialog takes a zero-based month, hence Month - 1; the drawer only ever
				// requests id 0.
				return new DatePickerDialog(this, HandleDateSetFrom, _date.Year, _date.Month - 1, _date.Day);
			}
			else
			{
				return new DatePickerDialog(this, HandleDateSetTo, _date.Year, _date.Month - 1, _date.Day);
			}
		}

		private void HandleDateSetFrom(object sender, DatePickerDialog.DateSetEventArgs e)
		{
			// Only Date and the drawer label change here; the report is not fetched again until
			// Refresh calls call with the new Date.
			_date = e.Date;
			Date = _date.ToString("yyyy-MM-dd", esES);

			items[0] = "Fecha: " + Date;
			// A new ArrayAdapter is built so the drawer redraws the changed label.
			mLeftAdapter = new ArrayAdapter < String > (this, Android.Resource.Layout.SimpleListItem1, items);
			mLeftDrawer.Adapter = mLeftAdapter;
		}

		/// <summary>
		/// Reached for any dialog id other than 0; it stores the day in To and writes it into
		/// drawer index 1.
		/// </summary>
		private void HandleDateSetTo(object sender, DatePickerDialog.DateSetEventArgs e)
		{
			_date = e.Date;
			To = _date.ToString("yyyy-MM-dd", esES);

			items[1] = "Hasta: " + To;
			mLeftAdapter = new ArrayAdapter < String > (this, Android.Resource.Layout.SimpleListItem1, items);
			mLeftDrawer.Adapter = mLeftAdapter;
		}

		private void call(string Date)
		{
			// The background task dismisses the dialog once View_Report returns, whether or not
			// any rows were produced.
			progressDialog = ProgressDialog.Show(this, "Espere Por Favor...", "Consultando...", true);
			var task = Task.Run(() =>
				{
					View_Report(Date);
					progressDialog.Dismiss();
				});
		}

		private void View_Report(string Date)
		{
			ISharedPreferences Settings = Android.App.Application.Context.GetSharedPreferences("UserInfo", FileCreationMode.Private);
			ServiceNameTraslate SNT = new ServiceNameTraslate();
			string _terminalid = Settings.GetString("_terminal", "");
			List<cls_Sale_Resum> New_List = new List<cls_Sale_Resum>();

			S_GetGroupedTransactionList GetGroupedTransactionList = new S_GetGroupedTransactionList();

			GetGroupedTransactionList.datei = Date;
			GetGroupedTransactionList.terminalid = _terminalid;

			// The request body carries only datei and terminalid; with no stored terminal, the id
			// is an empty string.
			string PostData = JsonConvert.SerializeObject (GetGroupedTransactionList);
			Web_Request WR = new Web_Request();

			string Response = WR.Send("pGetGroupedTransactionList", PostData);

			// A null, empty or "Timeout" reply leaves the current list as it is and shows nothing.
			if (Response != null && Response != "" && Response != "Timeout") {
				try {
				RootObject m = JsonConvert.DeserializeObject<RootObject> (Response);

				// ItemCount bounds the loop, so Items must hold at least that many entries;
				// otherwise the index throws and the catch below shows the error toast.
				int Length = m.d.ItemCount;
					if (Length > 0) {
					double total = 0;
					int count = 0;
					for (int i = 0; i < Length; i++) {
						string carrier = SNT.Request (	m.d.Items [i].skuid.ToString ());

						// Example: items with txsum 100 and 50.5 and txnum 3 and 2 give two rows
						// plus a TOTAL row with 150.5 and 5. txnum is passed in the Commission
						// slot of cls_Sale_Resum.
						total = total + m.d.Items[i].txsum;
						count = count + m.d.Items[i].txnum;
						New_List.Add (new cls_Sale_Resum (carrier, m.d.Items [i].txsum.ToString (), m.d.Items [i].txnum.ToString (),"10"));
					}
					New_List.Add (new cls_Sale_Resum ("TOTAL:", total.ToString(), count.ToString(),"20"));
					}

				// The list view is looked up on the worker thread, but the adapter swap runs on
				// the UI thread; with ItemCount 0 the list becomes empty and no TOTAL row is
				// added.
				ListView lwresum = FindViewById<ListView>(Resource.Id.listviewResum);

				RunOnUiThread(() => {
					R_List = New_List;
					lwresum.Adapter = new Adapter_Sales_Resum(this, R_List);
				});

				RunOnUiThread(() =>
					mDrawerLayout.CloseDrawer (mLeftDrawer)
				);
				}catch (Exception err){
					RunOnUiThread(() =>
						Toast.MakeText(this, "Contacte con servicio al cliente (106)", ToastLength.Long).Show()
					);
				}
			}

		}
	}
}
