/*
 * Screen for provisioning the terminal. On OK it reads the device ID, the SIM operator code and an
 * optional server address, runs ConfigSystem.GetFile on a background task, shows the resulting
 * status message and returns to Pos_Maintenance.
 */
using Android.App;
using Android.Widget;
using Android.OS;
using Android.Content;
using Android.Content.PM;
using System;
using System.Threading.Tasks;

using Android.Telephony;

namespace Ixtetra
{
    [Activity(Label = "Custon Get File")]
    public class Get_Server_Port : Activity
    {

        private ProgressDialog progressDialog;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            SetContentView(Resource.Layout.Custon_GetFile);

            Button buttonOK = FindViewById<Button>(Resource.Id.buttonOK);

            buttonOK.Click += (o, e) =>
            {
                //SQLite and Config Class
                ConfigSystem CS = new ConfigSystem();

                //Android Device Infomation
                TelephonyManager _TelephonyManager = (TelephonyManager)this.GetSystemService(Android.Content.Context.TelephonyService);
                // GetFile sends this to the web service as the reference.
                string DeviceID = _TelephonyManager.DeviceId;
                // This is passed as GetFile's operator code, so a SIM operator string that parses
                // to 37001 or 37002 selects those servers.
                string SimOperator = _TelephonyManager.SimOperator;

                //Server Information
                EditText TServer = FindViewById<EditText>(Resource.Id.TextServer);
                // Empty text lets GetFile choose the server from the operator code.
                string Server = TServer.Text;

                //Web Service Result
                string Result = "";

                progressDialog = ProgressDialog.Show(this, "Espere Por Favor...", "Procesando...", true);
                // Network and database work run off the UI thread, so the toast has to be posted
                // back with RunOnUiThread.
                Task.Run(() =>
                {
                    //Running Operation
                    Result = CS.GetFile(SimOperator, DeviceID, Server);
                    progressDialog.Dismiss();
                    // Result is already set at this point because GetFile has completed.
                    RunOnUiThread(() =>
                    {
                        Toast.MakeText(this, Result, ToastLength.Long).Show();
                    });
                    var intent = new Intent(this, typeof(Pos_Maintenance));
                    StartActivity(intent);
                });
                /// End Action
            };

            ImageButton buttonBack = FindViewById<ImageButton>(Resource.Id.imageButtonBack);
            buttonBack.Click += (o, e) =>
            {
                // Back opens Pos_Maintenance without provisioning.
                StartActivity(typeof(Pos_Maintenance));
            };
        }
    }
}
