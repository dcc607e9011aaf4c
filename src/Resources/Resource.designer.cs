#pragma warning disable 1591
// Resource ids of the app, kept in Resources/ as Xamarin projects keep this file.
[assembly: global::Android.Runtime.ResourceDesignerAttribute("Ixtetra.Resource", IsApplication=true)]

namespace Ixtetra
{
	public partial class Resource
	{
		public partial class Drawable
		{
			public const int CSQLogo = 0x7f020000;
			public const int DrawerIcon = 0x7f020001;
			public const int ic_drawer = 0x7f020002;
			public const int navigation_drawer = 0x7f020003;
		}

		public partial class Id
		{
			public const int ABMenu = 0x7f050000;
			public const int List_view_Sales_Details = 0x7f050001;
			public const int Listview_Reverse = 0x7f050002;
			public const int Report_Back = 0x7f050003;
			public const int Revert_Back = 0x7f050004;
			public const int TextPassword = 0x7f050005;
			public const int TextServer = 0x7f050006;
			public const int btnBack = 0x7f050007;
			public const int btnBackMenu = 0x7f050008;
			public const int btnGetFile = 0x7f050009;
			public const int btnInvoices = 0x7f05000a;
			public const int btnMaintenance = 0x7f05000b;
			public const int btnMenu = 0x7f05000c;
			public const int btnRechange = 0x7f05000d;
			public const int btnReports = 0x7f05000e;
			public const int btnResetSystem = 0x7f05000f;
			public const int btnRevert = 0x7f050010;
			public const int btnSalesDetails = 0x7f050011;
			public const int btnSalesResum = 0x7f050012;
			public const int btnSend = 0x7f050013;
			public const int btnShoppingMade = 0x7f050014;
			public const int btnmain = 0x7f050015;
			public const int btnmenu = 0x7f050016;
			public const int buttonOK = 0x7f050017;
			public const int ddlCarrier = 0x7f050018;
			public const int drawerLayout = 0x7f050019;
			public const int drawer_layout = 0x7f05001a;
			public const int image = 0x7f05001b;
			public const int imageButtonBack = 0x7f05001c;
			public const int img_carrier = 0x7f05001d;
			public const int lblcart_Amout = 0x7f05001e;
			public const int lblcart_Carrier = 0x7f05001f;
			public const int lblcart_Date = 0x7f050020;
			public const int lblcart_eusid = 0x7f050021;
			public const int lblcart_service = 0x7f050022;
			public const int lblcart_telephone = 0x7f050023;
			public const int leftLeftDrawer = 0x7f050024;
			public const int left_drawer = 0x7f050025;
			public const int listView1 = 0x7f050026;
			public const int listviewResum = 0x7f050027;
			public const int spnCarrierList = 0x7f050028;
			public const int text = 0x7f050029;
			public const int txtPhone = 0x7f05002a;
			public const int txtShoppingAmount = 0x7f05002b;
			public const int txtShoppingService = 0x7f05002c;
			public const int wv_Invoices = 0x7f05002d;
		}

		public partial class Layout
		{
			public const int Custon_GetFile = 0x7f030000;
			public const int Invoices = 0x7f030001;
			public const int Layout_List_Shopping = 0x7f030002;
			public const int ListView_Reverse = 0x7f030003;
			public const int ListView_Sales_Details = 0x7f030004;
			public const int ListView_Sales_Resum = 0x7f030005;
			public const int Main_Menu = 0x7f030006;
			public const int Main_Reports = 0x7f030007;
			public const int Main_Sales_Details = 0x7f030008;
			public const int Pos_Maintenance = 0x7f030009;
			public const int Pos_Reset_System = 0x7f03000a;
			public const int R_Sales_Resum = 0x7f03000b;
			public const int Revert = 0x7f03000c;
			public const int buy_Summary = 0x7f03000d;
			public const int pos_rechange = 0x7f03000e;
			public const int pos_toast = 0x7f03000f;
		}

		public partial class String
		{
			public const int drawer_close = 0x7f040000;
			public const int drawer_open = 0x7f040001;
		}
	}
}
