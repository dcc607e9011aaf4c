/*
 * Fetches the terminal's setup file from the "pGetFile" web call and turns it into a Result. The
 * reply is JSON whose d.file holds base64 text. Decoded, that text is lines of "key,value"
 * separated by carriage returns, which are loaded into a dictionary and copied field by field into
 * Result. A timeout resets the stored URL preference and retries once. A timeout or connect
 * failure is passed back in _key so ConfigSystem can tell it apart from a missing file.
 */
using System;
using System.IO;
using Newtonsoft.Json;
using Android.Content;

namespace Ixtetra{
	public class GetFile
    {
        //Web Service Pab Structs Data Return
        public class D
        {
            public string __type { get; set; }
            public string file { get; set; }
            public int resultCode { get; set; }
            public object resultMessage { get; set; }
        }

        //Web Service Pab Structs
        public class R_GetFiles
        {
            public D d { get; set; }
        }

		//Web Service Pab Structs to Get File from e-terminals
		public struct S_pGetFile
		{
			public string reference;
			/// <summary>
			/// Request always sets this to "1".
			/// </summary>
			public string filetypeid; //1 for files
		}

		//Class Attributes for Get File
		public class Result{
			public string _terminal { get; set; }
			public string _username { get; set; }
			public string _password { get; set; }
			public string _key { get; set; }
			public string _pwd_in_screensaver { get; set; }
			public string _ip { get; set; }
            public string special_functions_pwd { get; set; }
            public string _sim_card { get; set; }
            public string _ftp_user { get; set; }
            public string _ftp_pass { get; set; }
            public string _ftp_url { get; set; }
            public string _ftp_images_dir { get; set; }
            public string _filter_frametype { get; set; }
            public string _print_enable { get; set; }
            public string _print_name { get; set; }
        }

		//Get a base64 file from Web Service
		public Result Request(string _reference, string URL){

			S_pGetFile _s_pGetFile = new S_pGetFile {
				reference = _reference,
				filetypeid = "1" 
			};
			Result _Result = new Result ();

			string s= JsonConvert.SerializeObject(_s_pGetFile);

			Web_Request Send_Request = new Web_Request ();
			String Result = "";

			Result =  Send_Request.Send ("pGetFile", s);
			if (Result == "Timeout") {
				ISharedPreferences preferences_logon = Android.App.Application.Context.GetSharedPreferences ("UserInfo", FileCreationMode.Private);

				ISharedPreferencesEditor editor_preferences_logon = preferences_logon.Edit ();
				// Clearing wipes every preference before the default URL is written, not only the
				// URL.
				editor_preferences_logon.Clear();
				editor_preferences_logon.PutString("URL", "https://server.example");
				editor_preferences_logon.Apply();
				// There is only one retry; a second timeout falls through to the Timeout branch
				// below.
				Result =  Send_Request.Send ("pGetFile", s);
			}
			if (Result != null && Result != "" && Result != "Timeout" && Result != "ConnectFailure") {
				R_GetFiles _pGetFile = JsonConvert.DeserializeObject<R_GetFiles> (Result);
				// This throws if file is not valid base64 or d is missing, and nothing here
				// catches it, so ConfigSystem.GetFile receives the exception.
				byte[] base64EncodedBytes = System.Convert.FromBase64String (_pGetFile.d.file);
				string fileText = System.Text.Encoding.UTF8.GetString (base64EncodedBytes);

				System.Collections.Generic.Dictionary<string,string> Data_File_Dictionary = new System.Collections.Generic.Dictionary<string, string> ();
				// Example: "tpv_num, 7\r\nhash_key,ab\r" splits into "tpv_num, 7", "\nhash_key,ab"
				// and an empty tail; Trim removes the newline and the space, so two pairs are
				// stored.
				String[] lines = fileText.Split ('\r');
				int len = lines.Length;
				// The last piece is skipped because a file ending in a carriage return leaves an
				// empty string there; a file without that final separator loses its last real
				// line.
				len = len - 1;
				for (int i = 0; i < len; i++) {
					string[] Data_Line = lines [i].Split (',');
					string key = Data_Line [0].Trim ();
					// A line with no comma throws here, and a repeated key throws on Add.
					string value = Data_Line [1].Trim ();
					Data_File_Dictionary.Add (key, value);
				}
				string _tpv_num = "";
                string _server_username = "";
                string _server_password = "";
                string _hash_key = "";
                string _pwd_in_screensaver = "";
                string _special_functions_pwd = "";
                string _gprs_sim_id="";
                string _ftp_user="";
                string _ftp_pass="";
                string _ftp_url="";
                string _ftp_images_dir="";
                string _filter_frametype="";
                string _print_enable = "";
                string _print_name = "";

                // TryGetValue sets the out variable to null when the key is missing, which
                // replaces these empty starting values.
                Data_File_Dictionary.TryGetValue ("tpv_num", out _tpv_num);
				Data_File_Dictionary.TryGetValue ("server_username", out _server_username);
				Data_File_Dictionary.TryGetValue ("server_password", out _server_password);
				Data_File_Dictionary.TryGetValue ("hash_key", out _hash_key);
				Data_File_Dictionary.TryGetValue ("pwd_in_screensaver", out _pwd_in_screensaver);
                Data_File_Dictionary.TryGetValue("special_functions_pwd", out _special_functions_pwd);
                Data_File_Dictionary.TryGetValue ("gprs1_ip", out URL);
                Data_File_Dictionary.TryGetValue("gprs_sim_id", out _gprs_sim_id);
                Data_File_Dictionary.TryGetValue ("ftp_user", out _ftp_user );
				Data_File_Dictionary.TryGetValue("ftp_pass", out _ftp_pass);
                Data_File_Dictionary.TryGetValue ("ftp_url", out _ftp_url );
                Data_File_Dictionary.TryGetValue("ftp_images_dir", out _ftp_images_dir);
                Data_File_Dictionary.TryGetValue("filter_frametype", out _filter_frametype);
                Data_File_Dictionary.TryGetValue("print_enable", out _print_enable);
                Data_File_Dictionary.TryGetValue("print_name", out _print_name);


                _Result._terminal = _tpv_num;
				_Result._username = _server_username;
				_Result._password = _server_password;
				_Result._key = _hash_key;
				_Result._pwd_in_screensaver = _pwd_in_screensaver; 
                _Result.special_functions_pwd = _special_functions_pwd;
                _Result._sim_card = _gprs_sim_id;
				_Result._ip = "https://" + URL;
				_Result._ftp_user = _ftp_user;
				_Result._ftp_pass = _ftp_pass;
				_Result._ftp_url = _ftp_url;
                _Result._ftp_images_dir = _ftp_images_dir;
                _Result._filter_frametype = _filter_frametype;
                _Result._print_enable = _print_enable;
                _Result._print_name = _print_name;


            }
			else if (Result == "Timeout") {

				// Other outcomes, such as an empty reply, return a Result with every field null.
				_Result._key = Result;
			} else if (Result == "ConnectFailure") {
				
				_Result._key = Result;
			}
			
			return _Result;
		}
    }
}
