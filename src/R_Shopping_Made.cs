/*
 * Shows a per-product sales summary for a date range, with a side drawer to pick the start and end
 * day, refresh, print or close. OnCreate sets both ends of the range to today, wires the drawer
 * and calls call, which runs View_Report on a pool thread behind a progress dialog. View_Report
 * posts the range and terminal to pGetSummary, turns each returned item into a row, adds a final
 * total row, and swaps the new list in on the UI thread. The print action builds a ticket string
 * from the last loaded rows, using the printer settings that View_Report read.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Ixtetra;
using System.Threading;
using System.Globalization;
using Java.Text;
using Java.Util;
using Newtonsoft.Json;
using Android.Support.V4.App;
using Android.Support.V4.Widget;

namespace Ixtetra
{
	[Activity (Label = "Ventas Resumidas")]			
	public class R_Shopping_Made : Activity
	{
		/// <summary>
		/// One entry of the pGetSummary reply. txsum and txnum are added into the total row, and
		/// skuid is turned into a product name by ServiceNameTraslate.
		/// </summary>
		public class Item
		{
			public int terminalid { get; set; }

			public int skuid { get; set; }

			public string _operator { get; set; }

			public int txnum { get; set; }

			public int txsum { get; set; }
		}

		/// <summary>
		/// Payload under the d key. View_Report reads only ItemCount and Items from it.
		/// </summary>
		public class D
		{
			public string __type { get; set; }

			public int ItemCount { get; set; }

			public List<Item> Items { get; set; }

			public int resultCode { get; set; }

			public object resultMessage { get; set; }
		}

		/// <summary>
		/// Top of the deserialized reply, which nests everything under a d key.
		/// </summary>
		public class RootObject
		{
			public D d { get; set; }
		}

		List<string> mLeftItems = new List<string>();

		private DrawerLayout mDrawerLayout;
		private ArrayAdapter mLeftAdapter;
		private ListView mLeftDrawer;

		private ActionBarDrawerToggle mDrawerToggle;
		private ProgressDialog progressDialog;

		/// <summary>
		/// Used with the fixed yyyy-MM-dd pattern, so From and To keep that shape when they are
		/// shown and sent.
		/// </summary>
		static readonly CultureInfo esES  = new CultureInfo("es-ES");
		static readonly DateFormat dateFormat = new SimpleDateFormat("yyyy-MM-dd");
		static readonly Date date = new Date ();

		/// <summary>
		/// Rows shown in the list and used by the print action. View_Report replaces this list only
		/// after a reply parses, so printing uses whatever the last successful query left.
		/// </summary>
		List<cls_Shopping> R_List = new List<cls_Shopping>();

		/// <summary>
		/// Seeds every date picker and is overwritten by both date handlers, so a picker created
		/// later starts at the last picked day.
		/// </summary>
		DateTime _date;
		string From;
		string To;
		/// <summary>
		/// These are filled from preferences only inside View_Report. Until a query has run,
		/// _print_enable is null and the print action does nothing.
		/// </summary>
		string _terminal;
		string _print_enable;
		string _print_name;

		string[]  items;

		protected override void OnCreate (Bundle bundle)
		{
			base.OnCreate (bundle);

			_date = DateTime.Today;
			From = _date.ToString("yyyy-MM-dd", esES);
			To = _date.ToString("yyyy-MM-dd", esES);

			// Create your application here
			SetContentView (Resource.Layout.buy_Summary);


			mDrawerLayout = FindViewById<DrawerLayout>(Resource.Id.drawer_layout);

			mLeftDrawer = FindViewById<ListView>(Resource.Id.left_drawer);

			// The drawer click handler picks its action by position, so this order (0 from, 1 to,
			// 2 refresh, 3 print, 4 close) must match it. The date handlers also rewrite slots 0
			// and 1 in place.
			items = new string[] { 
				"Desde: "+From,
				"Hasta: "+To,
				"Refrescar",
				"Imprimir",
				"Cerrar"
			};

			mDrawerToggle = new Pos_Shopping_DrawerToggle(
				this,														//host Activity
				mDrawerLayout,												//DrawerLayout object
				Resource.Drawable.ic_drawer,								//nav drawer icon to replace action bar app icon
				Resource.String.drawer_open,								//"open drawer" description
				Resource.String.drawer_close								//"close drawer" description
			);


			mLeftAdapter = new ArrayAdapter<string>(this,
				Android.Resource.Layout.SimpleListItem1, items);

			// Set the adapter for the list view
			mLeftDrawer.Adapter = mLeftAdapter;

			SdkName ss = new SdkName();
			int APIResult = Convert.ToInt32(ss.find());

			Button btn = FindViewById<Button>(Resource.Id.btnMenu);

			// When the value from SdkName is 11 or more, the action bar drives the drawer through
			// the toggle and btnMenu is hidden. Below that, the button is what opens the drawer.
			if(APIResult >= 11)
			{

				mDrawerLayout.SetDrawerListener(mDrawerToggle);
				ActionBar.SetDisplayHomeAsUpEnabled(true);
				ActionBar.SetHomeButtonEnabled(true);
				ActionBar.SetDisplayShowTitleEnabled(true);
				btn.Visibility = ViewStates.Invisible;
			}

			btn.Click += delegate 
			{
				mDrawerLayout.OpenDrawer(mLeftDrawer);
			};

			ImageButton btnMenu = FindViewById<ImageButton>(Resource.Id.btnmenu);
			btnMenu.Click += delegate 
			{
				StartActivity(typeof(Main_Reports));
			};	

			ListView left_drawer = FindViewById<ListView>(Resource.Id.left_drawer);

			// Positions are compared as strings, e.g. a tap on the third entry gives "2" and runs
			// Refresh.
			left_drawer.ItemClick += delegate(object sender, AdapterView.ItemClickEventArgs e)
			{
				string pos = e.Position.ToString ();

				if(pos == "0")
				{
					ShowDialog(0);
				}
				else if(pos == "1")
				{
					ShowDialog(1);
				}
				else if(pos == "2")
				{
					Refresh();
				}
				else if(pos == "3")
				{
					// The ticket is built only when print_enable was "1" at the last View_Report.
					// It is assembled as one string and sent to the printer name stored in
					// preferences.
					if(_print_enable == "1")
					{
						Print newTicket = new Print ();

						string NoFiscalBilling = "\x1B" + "@";
						NoFiscalBilling += "\x1D" + "!" + "\x0011" + " Venta Resumida" + "\x1D" + "!" + "\x0000";
						NoFiscalBilling += "\n";
						NoFiscalBilling += "\n";
						NoFiscalBilling += "\x001B" + "E" + "\x0001" + "Terminal:" + _terminal + "\x001B" + "E" + "\x0000";
						NoFiscalBilling += "\n";
						NoFiscalBilling += "\x001B" + "E" + "\x0001" + "Desde:" + From + "\x001B" + "E" + "\x0000";
						NoFiscalBilling += "\n";
						NoFiscalBilling += "\x001B" + "E" + "\x0001" + "Hasta:" + To + "\x001B" + "E" + "\x0000";
						NoFiscalBilling += "\n";
						NoFiscalBilling += "\x001B" + "E" + "\x0001" + "--------------------------------" + "\x001B" + "E" + "\x0000";
						NoFiscalBilling += "\n";

						// View_Report replaces R_List on the UI thread once its new list is full.
						int Count = R_List.Count();

						// Writes one line per row of R_List, including the total row when there is
						// one, each wrapped in the same control sequence as the header lines.
						for (int x = 0; x < Count; x++)
						{
							string Cadena = R_List[x].skuid + " " + R_List[x].Name + "  $" + R_List[x].Amount;
							NoFiscalBilling += "\x001B" + "E" + "\x0001" + Cadena + "\x001B" + "E" + "\x0000";
							NoFiscalBilling += "\n";
						}

						NoFiscalBilling += "\x001B" + "E" + "\x0001" + "--------------------------------" + "\x001B" + "E" + "\x0000";
						NoFiscalBilling += "\x001B" + "d" + "\x0004";

						newTicket.Send (_print_name, NoFiscalBilling);
					}
				}
				else if(pos == "4")
				{
					mDrawerLayout.CloseDrawer (mLeftDrawer);
				}
			};

			// The first load covers today only, because From and To are both today.
			call (From, To);
		}

		/// <summary>
		/// Re-queries with the current From and To, including any days picked since the last load.
		/// </summary>
		void Refresh()
		{
			call (From, To);
		}

		protected override void OnPostCreate(Bundle savedInstanceState)
		{
			base.OnPostCreate(savedInstanceState);
			//sync the toggle state after onRestoreInstanceState has occurred.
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

		/// <summary>
		/// Id 0 builds the From picker and every other id builds the To picker. DatePickerDialog
		/// months run 0 to 11, so a March _date (Month 3) is passed as 2.
		/// </summary>
		protected override Dialog OnCreateDialog (int id)
		{
			if (id == 0)
			{
				return new DatePickerDialog(this, HandleDateSetFrom, _date.Year, _date.Month - 1, _date.Day);
			}
			else
			{
				return new DatePickerDialog(this, HandleDateSetTo, _date.Year, _date.Month - 1, _date.Day);
			}
		}

		/// <summary>
		/// Stores the picked day, updates the drawer label and sets a new adapter over the same
		/// array so the list shows the change. No query runs until Refresh is chosen.
		/// </summary>
		void HandleDateSetFrom (object sender, DatePickerDialog.DateSetEventArgs e)
		{
			_date = e.Date;
			From = _date.ToString("yyyy-MM-dd", esES);
			items[0] = "Desde: " + From;
			mLeftAdapter = new ArrayAdapter<string>(this,  Android.Resource.Layout.SimpleListItem1, items);
			mLeftDrawer.Adapter = mLeftAdapter;
		}

		void HandleDateSetTo (object sender, DatePickerDialog.DateSetEventArgs e)
		{
			_date = e.Date;
			To = _date.ToString("yyyy-MM-dd", esES);
			items[1] = "Hasta: " + To;
			mLeftAdapter = new ArrayAdapter<string>(this,  Android.Resource.Layout.SimpleListItem1, items);
			mLeftDrawer.Adapter = mLeftAdapter;
		}

		/// <summary>
		/// Shows an indeterminate progress dialog, then runs View_Report on a pool thread. The
		/// dialog is dismissed after View_Report returns, whether or not rows were loaded.
		/// </summary>
		void call(string From, string To)
		{
			progressDialog = ProgressDialog.Show(this, "Espere Por Favor...", "Consultando...", true);

			Task.Run(() => {
				View_Report (From, To);
				progressDialog.Dismiss();
			});
		}

		/// <summary>
		/// Runs off the UI thread. It reads the terminal and printer settings, posts the date range
		/// to pGetSummary, builds a fresh row list and hands it to the list view through
		/// RunOnUiThread.
		/// </summary>
		void View_Report (string _From, string _To)
		{
			ISharedPreferences userDetails = Application.Context.GetSharedPreferences ("UserInfo",  FileCreationMode.Private);
			ServiceNameTraslate sn = new ServiceNameTraslate ();

			_terminal = userDetails.GetString ("_terminal", "");
			_print_enable = userDetails.GetString ("print_enable", "");
			_print_name = userDetails.GetString ("print_name", "");

			List<cls_Shopping> New_List = new List<cls_Shopping>();

			S_GetSummary list = new S_GetSummary ();

			// The day strings are widened into a full-day span, yyyy-MM-dd 00:00:00.000 through
			// yyyy-MM-dd 23:59:59.000, so both end days are included.
			list.datei = _From + " 00:00:00.000";
			list.datef = _To + " 23:59:59.000";
			list.terminalid = _terminal;

			string RequestInString = JsonConvert.SerializeObject (list);

			Web_Request WR = new Web_Request ();
			string ResultQ = WR.Send ("pGetSummary", RequestInString);	

			// On an empty, null or "Timeout" reply nothing is shown and R_List keeps the last list.
			if (ResultQ != null && ResultQ != "" && ResultQ != "Timeout") {

				try {
					RootObject reply = JsonConvert.DeserializeObject<RootObject>(ResultQ);

					// ItemCount controls the loop. With zero items, New_List stays empty and the
					// list view is cleared with no total row.
					int Count = reply.d.ItemCount;

					if (Count > 0) 
					{
						double suma = 0;
						int count = 0;

						// Example: two items with txsum 100 and 50 and txnum 3 and 2 give suma 150
						// and count 5 for the total row.
						for (int x = 0; x < Count; x++) 
						{
							string namesku = sn.Request (reply.d.Items [x].skuid.ToString ());
							suma = suma + reply.d.Items [x].txsum;
							count = count + reply.d.Items [x].txnum;
							New_List.Add (new cls_Shopping (namesku, reply.d.Items [x].txsum.ToString(), reply.d.Items [x].txnum.ToString (), "10", reply.d.Items [x].skuid.ToString (), namesku));
						}

						// Total row: the summed amount and count, and type "20" marks it apart from
						// the "10" product rows.
						New_List.Add (new cls_Shopping ("", suma.ToString (), count.ToString (), "20", "", "TOTAL:"));
					}

					ListView lwshopping = FindViewById<ListView> (Resource.Id.listView1);
					RunOnUiThread(() => {
						R_List = New_List;
						lwshopping.Adapter = new Adapter_Shopping(this, R_List);
					});

					// Closes the drawer so the reloaded list is visible when the load was started
					// from the drawer.
					RunOnUiThread(() => mDrawerLayout.CloseDrawer(mLeftDrawer));

				} catch (Exception ex) {
					ex.ToString ();
					// Error => (106)
					RunOnUiThread(() => Toast.MakeText(this, "Contacte con servicio al cliente (106)", ToastLength.Long).Show()) ;
				}
			}
		}

		public class S_Shopping
		{
			public string ID { get; set; }

			public string Monto { get; set; }

			public string Name { get; set; }

			public string Tipo_Trans { get; set; }

			public string fecha { get; set; }
		}

		/// <summary>
		/// Request body for pGetSummary. JsonConvert writes its public fields as keys with these
		/// names.
		/// </summary>
		public struct S_GetSummary
		{
			public string datei;
			public string datef;
			public string terminalid;
		}
	}
}
