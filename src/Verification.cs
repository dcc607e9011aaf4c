/*
 * Sends a "pQuery" call for an earlier operation and returns its numeric result code. Credentials,
 * terminal number, key and server URL come from the "UserInfo" preferences that
 * ConfigSystem.GetFile writes. A local reference, date and time are taken from the current clock,
 * and the reference is hashed with the credentials through GetMD5. Any failure, from the network
 * through to parsing, yields 88.
 */
using System;
using System.Net.Security;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Security.Cryptography.X509Certificates;
using System.Net;
using Android.Content;
using Newtonsoft.Json;
using Android.Provider;

namespace Ixtetra
{
	public class Verification
    {

        //Class Help Data Return
        public class QueryResult
        {
            public string Authorization { get; set; }
            public object Ticket { get; set; }
            public int resultCode { get; set; }
            public bool resultCodeSpecified { get; set; }
            public string resultMessage { get; set; }
        }

        //Web Service Pab Structs Data Return
        public class D
        {
            public string __type { get; set; }
            public QueryResult QueryResult { get; set; }
        }

        //Web Service Pab Structs
        public  class pquery
        {
            public D d { get; set; }
        }

        //Web Service Pab Structs to Hash
        public struct S_pQuery_Data
        {
            public string user;
            public string password;
            public string terminal;
            public string hash;
            public string localRef;
            public string date;
            public string time;
            public string MSISDNDestination;
            public string originalOpReference;
            public string originalOpDate;
            public string getTicket;
        }

    		public class S_pQuery
			{
				/// <summary>
				/// Serializes as an object with a single property q that holds the query fields.
				/// </summary>
				public S_pQuery_Data q { get; set; }
			}

		//Send a Transaction, to Web Service Pab, no confirmation
		public int Send(String _MSISDNDestination, string _originalOpReference, string _originalOpDate)
		{
			int _Result = 0;
					try {
			
                                    // Missing keys read as empty strings, so a device that has not
                                    // been provisioned sends empty credentials and an incomplete
                                    // URL.
                                    ISharedPreferences preferences_logon = Android.App.Application.Context.GetSharedPreferences("UserInfo", FileCreationMode.Private);
			GetMD5 md5 = new GetMD5 ();
                        
                        DateTime current = DateTime.Now;

                        string _username = preferences_logon.GetString("UserName", "");
                        string _password = preferences_logon.GetString("Password", "");
                        string _key = preferences_logon.GetString("_Key", "");
                        string _tpv_num = preferences_logon.GetString("_terminal", "");

                        // The format gives the month without a leading zero, then a two-digit day,
                        // hour, minute and second, so the reference has nine or ten digits.
                        string TlocalRef = current.ToString ("MddHHmmss");
						string Tdate = current.ToString ("ddMMyyyy");
						string Ttime = current.ToString ("HHmmss");

						// The same TlocalRef is sent as localRef, so the hash and the reference
						// agree.
						string _HashIn = md5.Request (_username, TlocalRef, _password, _key);


						String _URL = preferences_logon.GetString("URL", "");

						S_pQuery query = new S_pQuery {
								q = new S_pQuery_Data {
									user = _username,
									password = _password,
									terminal = _tpv_num,
									hash = _HashIn,
									localRef = TlocalRef,
									date = Tdate,
									time = Ttime,
									MSISDNDestination = _MSISDNDestination,
									originalOpReference = _originalOpReference,
									originalOpDate = _originalOpDate,
									getTicket = "false"
								}
						};

					string json = JsonConvert.SerializeObject(query);

					String Result = "";
					// A fixed port and service path are appended to the stored URL, which GetFile
					// already prefixed with https.
					String _URL_Full = _URL + ":7571/expos/psupportJSON.asmx/pQuery";


                    using (var httpClient = new System.Net.Http.HttpClient())
                    {
                        // Calls that take longer than ten seconds throw, and the catch below turns
                        // that into 88.
                        httpClient.Timeout = TimeSpan.FromSeconds(10);

						// .Result blocks the calling thread until the post completes.
						System.Net.Http.HttpResponseMessage Response = httpClient.PostAsync(_URL_Full, new System.Net.Http.StringContent(json, Encoding.UTF8, "application/json")).Result;  

						if (Response.IsSuccessStatusCode)
						{
									Result = Response.Content.ReadAsStringAsync().Result; // Content has the result!

								}
					}

						// A non-success status leaves Result empty; deserializing it gives null,
						// the next line then throws, and the catch returns 88.
						pquery _pquery = JsonConvert.DeserializeObject<pquery>(Result);
						_Result = _pquery.d.QueryResult.resultCode;
				}
				catch (Exception) {
					_Result = 88;
				}
			return _Result;
        }
   }
}
