/*
 * Activity that only loads the pos_rechange layout, the same one Rechange uses, and wires no
 * handlers or data.
 */
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Ixtetra;
using System.Net.NetworkInformation;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;

namespace Ixtetra
{
	[Activity (Label = "Ixtetra")]			
	public class Request : Activity
	{
		protected override void OnCreate (Bundle bundle)
		{
			base.OnCreate (bundle);

			SetContentView (Resource.Layout.pos_rechange);

		}	
	}
}
