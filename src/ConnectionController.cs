/*
 * Reports whether the device has a connected network: isConnectingToInternet checks every entry
 * from the connectivity service and returns true at the first one in the Connected state,
 * otherwise false.
 */
using Android.Content;
using Android.Net;

namespace Ixtetra
{
	public class ConnectionController
	{
		readonly Context _context;

		public ConnectionController (Context context)
		{
			_context = context;
		}


		public bool isConnectingToInternet()
		{
			ConnectivityManager connectivity = (ConnectivityManager) _context.GetSystemService(Context.ConnectivityService);   
			if (connectivity != null) 
			{
				NetworkInfo[] info = connectivity.GetAllNetworkInfo();
				if (info != null)
				for (int i = 0; i < info.Length; i++)
					if (info[i].GetState() == NetworkInfo.State.Connected)
					{
						return true;
					}
					
			}
			return false;
		}


	}
}
