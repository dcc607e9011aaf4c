/*
 * Shows a web page inside the app: OnCreate enables JavaScript in the layout's WebView and loads a
 * fixed address, and the nested client loads every followed link in that same view. The Back key
 * steps back through the view's history before falling through to normal activity handling.
 */
using Android.App;
using Android.Content;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Android.OS;
using Android.Webkit;

namespace Ixtetra
{
	[Activity (Label = "Invoices", Theme = "@android:style/Theme.NoTitleBar")] // @android:style/Theme.NoTitleBar
	public class Invoices : Activity
	{
		WebView web_view;

		protected override void OnCreate (Bundle bundle)
		{
			base.OnCreate (bundle); 

			// Create your application here
			SetContentView(Resource.Layout.Invoices);

			web_view = FindViewById<WebView>(Resource.Id.wv_Invoices);
			web_view.Settings.JavaScriptEnabled = true; 

			web_view.LoadUrl("https://www.ixtetra.example");
			web_view.SetWebViewClient(new InvoicesWebViewClient());        
		}
		public override bool OnKeyDown(Keycode keyCode, KeyEvent e) {
			if(keyCode == Keycode.Back && web_view.CanGoBack()) {
				web_view.GoBack();
				return true;
			}
			return base.OnKeyDown(keyCode, e);            
		}

		public class InvoicesWebViewClient : WebViewClient {
			public override bool ShouldOverrideUrlLoading(WebView view, string url) {
				view.LoadUrl(url);
				return true;
			}
		}
	}
}
