/*
 * Provisions the terminal on first run and wipes it on reset, using a local SQLite file and the
 * "UserInfo" shared preferences as shared state. GetFile configures the terminal only when the
 * database holds no records. It picks a server, fetches the setup file through GetFile, stores its
 * fields in both the database and preferences, then loads the product menu through GetMenu.
 * ResetSystem truncates the table and clears the same preferences, so the next GetFile call runs
 * the full provisioning path again. Both methods return a status string meant for the user.
 */
using System;
using Android.Widget;
using System.IO;
using System.Net.Security;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Security.Cryptography.X509Certificates;
using Android.Content;

using Android.Provider;


using Android.Content.PM;
using Environment = System.Environment;

using Newtonsoft.Json;
namespace Ixtetra{
	public class ConfigSystem{
		public string ResetSystem(){
		///SQLite Helper
		SQL sql = new SQL();
		// GetFile and GetMenu build this same path, so all three work on one database file.
		string dbPath = System.IO.Path.Combine(System.Environment.GetFolderPath (System.Environment.SpecialFolder.Personal), "db_sqlnet.db");

		sql.truncateTable (dbPath);

		ISharedPreferences preferences_logon = Android.App.Application.Context.GetSharedPreferences("UserInfo", FileCreationMode.Private);

		ISharedPreferencesEditor editor_preferences_logon = preferences_logon.Edit ();
		// Clear before Apply removes every stored key, including the URL and credentials that
		// Verification reads.
		editor_preferences_logon.Clear();
		editor_preferences_logon.Apply ();

		return "Sistema Reiniciado";
			}

		public string GetFile(string Op, string DeviceID, string Server){
			///SQLite Helper
			SQL sql = new SQL();
			string dbPath = System.IO.Path.Combine(System.Environment.GetFolderPath (System.Environment.SpecialFolder.Personal), "db_sqlnet.db");

			int Inp_Op = 0;
			// A non-numeric Op leaves Inp_Op at 0, which falls to the default server case.
			Int32.TryParse (Op, out Inp_Op);

	//Check if exist DBase

	string Finish = "There are a Record";

	// A count of -1 means there is no database yet; it is created and counted again, so a fresh
	// install continues into provisioning with 0 rows.
	int rows = sql.findNumberRecords(dbPath); 


	if (rows == -1)
	{
		sql.createDatabase (dbPath);
		rows = sql.findNumberRecords(dbPath); 
		Finish = "Base De Dato Creada";
	}

	// Any existing record skips provisioning entirely, so ResetSystem must run first before the
	// terminal can be reconfigured.
	if (rows == 0)
	{
				String _reference = DeviceID;
				String _server = "";

				// A server typed by the user takes precedence over the choice made from the
				// operator code.
				if (Server == "") {
					switch (Inp_Op) {
						case 37001: //37001 DEBUG OPERATOR CODE 
							_server = "https://192.168.11.6";
							break;
						case 37002: //37002 TEST OPERATOR CODE
							_server = "https://203.0.113.46";
							break;
						default: //GENERIC OPERATOR CODE 
							_server = "https://server.example";
							break;
					}
				} else {
					_server = Server;
				}
				ISharedPreferences preferences_logon = Android.App.Application.Context.GetSharedPreferences("UserInfo", FileCreationMode.Private);

				ISharedPreferencesEditor editor_preferences_logon = preferences_logon.Edit ();
				// Preferences are cleared and the chosen URL saved before the request, so values
				// from an earlier setup do not carry into this one.
				editor_preferences_logon.Clear();
				editor_preferences_logon.PutString("URL", _server);
				editor_preferences_logon.Apply();

				GetFile GF = new GetFile();
				GetFile.Result Result_file = GF.Request(_reference, _server);

				// GetFile.Request leaves _key null for an empty reply or for a setup file without
				// hash_key, and both cases land in the final "no file" branch.
				if (Result_file._key != null && Result_file._key != "Timeout" && Result_file._key != "ConnectFailure") {

					//Insert Setup Values
					var data = new UserInfo ();
					data.terminal = Result_file._terminal;
					data.username = Result_file._username;
					data.password = Result_file._password;
					data.key = Result_file._key;
					data.pwd_in_screensaver = Result_file._pwd_in_screensaver;
					data.special_functions_pwd = Result_file.special_functions_pwd;
					data.ip = Result_file._ip;
					data.sim_card = Result_file._sim_card;
					data.print_enable = Result_file._print_enable;
					data.print_name = Result_file._print_name;

					sql.insertUserInfo (data, dbPath);

					editor_preferences_logon.PutString("_terminal", Result_file._terminal);
					editor_preferences_logon.PutString("UserName", Result_file._username);
					editor_preferences_logon.PutString("Password", Result_file._password);
					editor_preferences_logon.PutString("_Key", Result_file._key);
					editor_preferences_logon.PutString("special_functions_pwd", Result_file.special_functions_pwd);
					// Overwrites the URL stored above with the server address read from the setup
					// file, which already carries the https prefix.
					editor_preferences_logon.PutString("URL", Result_file._ip);		
					editor_preferences_logon.PutString("print_enable", Result_file._print_enable);
					editor_preferences_logon.PutString("print_name", Result_file._print_name);

					// The editor is reused after its first Apply; this second Apply writes the
					// values put since then.
					editor_preferences_logon.Apply();

					//Fill Table Offer
					GetMenu GM = new GetMenu();

                    // Built by plain concatenation, so the setup file's ftp_url and ftp_images_dir
                    // must supply any separators between them.
                    string _FTP_SERVER = "ftp://" + Result_file._ftp_url + Result_file._ftp_images_dir;
                    string _reference_menu = Result_file._username;
					// A false result means no reply or no item list, and it is reported as a
					// connection failure even though the user info is already saved.
					if (GM.Request(_reference_menu, _server, Result_file._ftp_user, Result_file._ftp_pass, _FTP_SERVER, Result_file._filter_frametype)) {
						Finish = "Archivo Configurado";
					} else {
						Finish = "Conexion Fallida (103)";
					}
				} else if (Result_file._key == "ConnectFailure") {
					Finish = "Conexion Fallida (103)";
				} else if (Result_file._key == "Timeout") {
					Finish = Result_file._key;
				} else {
					Finish = "No Hay Archivo Disponible";
				}

	}	else {

		Finish = "Existe Una Configuracion Cargada";
	}

			return Finish;
			}
	}
}
