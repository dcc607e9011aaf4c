/*
 * Launcher screen: it sets its layout, then wires five buttons so that each click starts one other
 * screen; nothing here finishes the menu, so those screens open on top of it.
 */
using Android.App;
using Android.OS;
using Android.Widget;

namespace Ixtetra
{
	[Activity (Label = "Ixtetra", MainLauncher = true, Icon = "@drawable/CSQLogo")]
	public class Main_Menu : Activity
	{
		protected override void OnCreate (Bundle bundle)
		{
			base.OnCreate (bundle);

			// The button lookups below search this layout, so they must come after SetContentView.
			SetContentView (Resource.Layout.Main_Menu);

			FindViewById<Button> (Resource.Id.btnRechange).Click += delegate {
				StartActivity (typeof(Rechange));
			};
			FindViewById<Button> (Resource.Id.btnRevert).Click += delegate {
				StartActivity (typeof(Revert));
			};
			FindViewById<Button> (Resource.Id.btnReports).Click += delegate {
				StartActivity (typeof(Main_Reports));
			};
			FindViewById<Button> (Resource.Id.btnInvoices).Click += delegate {
				StartActivity (typeof(Invoices));
			};
			FindViewById<Button> (Resource.Id.btnMaintenance).Click += delegate {
				StartActivity (typeof(Pos_Maintenance));
			};
		}
	}
}
