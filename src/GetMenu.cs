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
			string s= JsonConvert.SerializeObject(_s_GetOffer).ToString();

			//Object to call web service
			Web_Request Send_Request = new Web_Request ();
			String Result = "";

			//call web service
			Result =  Send_Request.Send ("pGetOffer", s);

			if (Result == "Timeout") {
				ISharedPreferences preferences_logon = Android.App.Application.Context.GetSharedPreferences("UserInfo", FileCreationMode.Private);

				ISharedPreferencesEditor editor_preferences_logon = preferences_logon.Edit ();
				editor_preferences_logon.PutString("URL", "https://server.example");
				editor_preferences_logon.Apply();
				Result =  Send_Request.Send ("pGetOffer", s);
			}
			if (Result != null && Result != "" && Result != "Timeout" && Result != "ConnectFailure") {
				//Convert to R_Login
				R_GetMenu _R_GetMenu = JsonConvert.DeserializeObject<R_GetMenu> (Result);
					
				List<Item> _items = _R_GetMenu.d.Items;

				if (_items != null){


				    //SQLite Helper
				    SQL sql = new SQL();
				    string dbPath = System.IO.Path.Combine(System.Environment.GetFolderPath (System.Environment.SpecialFolder.Personal), "db_sqlnet.db");

					int rows = sql.findNumberRecords(dbPath); 

					/*array Items to insert */ 
					int _len = _items.Count;
					for (int i = 0; i < _len; i++) {
						int _skuid = _items [i].skuid;
						string _operatorName = _items [i].operatorName;
						int _countryid = _items [i].countryid;
						int _categoryid = _items [i].categoryid;
						int _position = _items [i].position;
						int _frameid = _items [i].frameid;
						string _prefix = _items [i].prefix;
						int _length = _items [i].length;
						string _phonemask = _items [i].phonemask;
						string _availableamounts = _items [i].availableamounts;
						int _reversionallowed = _items [i].reversionallowed;

						string[] values = Filter_Frametype.Split(':');
						int Check_Frametype = Array.IndexOf(values, _frameid.ToString());
						if(Check_Frametype > -1) {
							//Insert Products
							sql.insertMenuInfo (new MenuInfo {
								skuid = _skuid,
								operatorName = _operatorName,
								countryid = _countryid,
								categoryid = _categoryid,
								position = _position,
								frameid = _frameid,
								prefix = _prefix,
								length = _length,
								phonemask = _phonemask,
								availableamounts = _availableamounts,
								reversionallowed = _reversionallowed
							}, dbPath);

							string _skuid_image = "prod" + _skuid + ".jpg";

							FTP_Client _FTP = new FTP_Client(); 

							string UID = FTP_USER; 
							string PWD = FTP_PASS;  
							string fileToDownload = FTP_SERVER + _skuid_image;        
							string localPath = _skuid_image;
								
							_FTP.DownloadFile(UID,PWD,fileToDownload,localPath);
						}
					}
					return true;
				}

			}

			return false;
		}

	}
}
