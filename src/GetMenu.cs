/*
 * Loads the product menu from the "pGetOffer" web call and stores it locally. Items whose frameid
 * appears in a colon-separated filter are inserted into the SQLite menu table, and the image for
 * each inserted item is fetched over FTP. A timeout stores the default URL and retries once.
 * Request returns true whenever a reply with an item list arrives, even if no item passes the
 * filter.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;

using Android.Graphics;
using Android.Widget;
using Android.Content;
using Android.Provider;
using Android.Preferences;
using Environment = System.Environment;

namespace Ixtetra{
	public class GetMenu
	{
		/// <summary>
		/// Describes one entry in the JSON Items array; each entry is copied field for field into
		/// MenuInfo.
		/// </summary>
		public class Item
		{
			public int skuid { get; set; }
			public string operatorName { get; set; }
			public int countryid { get; set; }
			public int categoryid { get; set; }
			public int position { get; set; }
			public int frameid { get; set; }
			public string prefix { get; set; }
			public int length { get; set; }
			public string phonemask { get; set; }
			public string availableamounts { get; set; }
			public int reversionallowed { get; set; }
		}

		public class D
		{
			public string __type { get; set; }
			public string Hash { get; set; }
			public int ItemCount { get; set; }
			public List<Item> Items { get; set; }
			public int resultCode { get; set; }
			public object resultMessage { get; set; }
		}

		//Web Service Pab Structs
		public class R_GetMenu
		{
			public D d { get; set; }
		}
			
		public struct S_GetOffer
		{
			public string loginuser;
		}

		public bool Request(string _reference, string URL,  string FTP_USER,  string FTP_PASS,  string FTP_SERVER, string Filter_Frametype){
			//Data To request
			S_GetOffer _s_GetOffer = new S_GetOffer {
				loginuser = _reference
			};

			//Json to Call web service
			string s= JsonConvert.SerializeObject(_s_GetOffer);

			//Object to call web service
			Web_Request Send_Request = new Web_Request ();
			String Result = "";

			//call web service
			Result =  Send_Request.Send ("pGetOffer", s);

			if (Result == "Timeout") {
				ISharedPreferences preferences_logon = Android.App.Application.Context.GetSharedPreferences("UserInfo", FileCreationMode.Private);

				ISharedPreferencesEditor editor_preferences_logon = preferences_logon.Edit ();
				// Unlike GetFile.Request, this keeps the other preferences and replaces only URL.
				editor_preferences_logon.PutString("URL", "https://server.example");
				editor_preferences_logon.Apply();
				Result =  Send_Request.Send ("pGetOffer", s);
			}
			if (Result != null && Result != "" && Result != "Timeout" && Result != "ConnectFailure") {
				//Convert to R_Login
				R_GetMenu _R_GetMenu = JsonConvert.DeserializeObject<R_GetMenu> (Result);
					
				// A reply without Items makes this null, and Request then returns false.
				List<Item> _items = _R_GetMenu.d.Items;

				if (_items != null){


				    //SQLite Helper
				    SQL sql = new SQL();
				    string dbPath = System.IO.Path.Combine(System.Environment.GetFolderPath (System.Environment.SpecialFolder.Personal), "db_sqlnet.db");

					int rows = sql.findNumberRecords(dbPath); 

					/*array Items to insert */ 
					int _len = _items.Count;
					for (int i = 0; i < _len; i++) {

						// Example: a filter of "2:5" gives ["2","5"]; frameid 5 matches at index 1
						// and is stored, while frameid 3 gives -1 and is skipped. A null filter
						// throws here.
						string[] values = Filter_Frametype.Split(':');
						int Check_Frametype = Array.IndexOf(values, _items [i].frameid.ToString());
						if(Check_Frametype > -1) {
							//Insert Products
							sql.insertMenuInfo (new MenuInfo {
								skuid = _items [i].skuid,
								operatorName = _items [i].operatorName,
								countryid = _items [i].countryid,
								categoryid = _items [i].categoryid,
								position = _items [i].position,
								frameid = _items [i].frameid,
								prefix = _items [i].prefix,
								length = _items [i].length,
								phonemask = _items [i].phonemask,
								availableamounts = _items [i].availableamounts,
								reversionallowed = _items [i].reversionallowed
							}, dbPath);

							// A skuid of 42 gives "prod42.jpg", which is used both as the remote
							// name appended to FTP_SERVER and as the local file name.
							string _skuid_image = "prod" + _items [i].skuid + ".jpg";

							FTP_Client _FTP = new FTP_Client(); 

								
							// Downloads run one after another on the calling thread, so the total
							// time grows with the number of matching items.
							_FTP.DownloadFile(FTP_USER,FTP_PASS,FTP_SERVER + _skuid_image,_skuid_image);
						}
					}
					return true;
				}

			}

			return false;
		}

	}
}
