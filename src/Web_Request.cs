using System;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using Android.Content;

namespace Ixtetra
{
	public class Web_Request
	{
		//Post a Json to the Web Service at the URL of the terminal; the reply's body, "Timeout", "ConnectFailure" or "" for an error status
		public string Send(string functionName, string json)
		{
			ISharedPreferences preferences_logon = Android.App.Application.Context.GetSharedPreferences("UserInfo", FileCreationMode.Private);
			String _URL_Full = preferences_logon.GetString("URL", "") + ":7571/expos/psupportJSON.asmx/" + functionName;

			try {
				using (var httpClient = new System.Net.Http.HttpClient())
				{
					httpClient.Timeout = TimeSpan.FromSeconds(10);

					System.Net.Http.HttpResponseMessage Response = httpClient.PostAsync(_URL_Full, new System.Net.Http.StringContent(json, Encoding.UTF8, "application/json")).Result;

					if (Response.IsSuccessStatusCode)
					{
						return Response.Content.ReadAsStringAsync().Result;
					}
					return "";
				}
			}
			catch (AggregateException ex) when (ex.InnerException is TaskCanceledException) {
				return "Timeout";
			}
			catch (Exception) {
				return "ConnectFailure";
			}
		}
	}
}
