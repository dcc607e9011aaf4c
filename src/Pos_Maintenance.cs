/*
 * Maintenance menu: two buttons start the Get_Server_Port and Pos_Reset_System screens, and the
 * back image button starts a new main menu on top rather than finishing this screen.
 */
using Android.App;
using Android.OS;
using Android.Widget;

namespace Ixtetra
{
	[Activity (Label = "Mantenimiento")]
	public class Pos_Maintenance : Activity
	{
		protected override void OnCreate (Bundle bundle)
		{
			base.OnCreate (bundle);

			SetContentView (Resource.Layout.Pos_Maintenance);

			FindViewById<Button> (Resource.Id.btnGetFile).Click += delegate {
				StartActivity (typeof(Get_Server_Port));
			};
			FindViewById<Button> (Resource.Id.btnResetSystem).Click += delegate {
				StartActivity (typeof(Pos_Reset_System));
			};
			FindViewById<ImageButton> (Resource.Id.btnBackMenu).Click += delegate {
				StartActivity (typeof(Main_Menu));
			};
		}
	}
}
