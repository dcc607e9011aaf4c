/*
 * Reports menu: after its layout is set, three buttons each start one report screen, and the back
 * image button starts the main menu anew instead of finishing this screen.
 */
using Android.App;
using Android.OS;
using Android.Widget;

namespace Ixtetra
{
	[Activity (Label = "Reportes")]
	public class Main_Reports : Activity
	{
		protected override void OnCreate (Bundle bundle)
		{
			base.OnCreate (bundle);

			SetContentView (Resource.Layout.Main_Reports);

			FindViewById<Button> (Resource.Id.btnSalesDetails).Click += delegate {
				StartActivity (typeof(R_Sales_Details));
			};
			FindViewById<Button> (Resource.Id.btnSalesResum).Click += delegate {
				StartActivity (typeof(R_Sales_Resum));
			};
			FindViewById<Button> (Resource.Id.btnShoppingMade).Click += delegate {
				StartActivity (typeof(R_Shopping_Made));
			};
			FindViewById<ImageButton> (Resource.Id.btnBackMenu).Click += delegate {
				StartActivity (typeof(Main_Menu));
			};
		}
	}
}
