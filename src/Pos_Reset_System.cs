/*
 * Password-protected screen that resets the terminal. The entered text is compared with the stored
 * special functions password or with a fixed literal. A match runs ConfigSystem.ResetSystem on a
 * background task, shows its message and opens Pos_Maintenance. A mismatch clears the field and
 * shows a key error.
 */
using System;
using System.Linq;
using System.Text;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Util;
using Android.Content.PM;
using Android.Widget;

using System.Net.Security;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Security.Cryptography.X509Certificates;



using System.Threading.Tasks;

using Android.Provider;



using Environment = System.Environment;

using Newtonsoft.Json;


using Android.Graphics;
using Newtonsoft.Json.Linq;
namespace Ixtetra
{
    [Activity(Label = "Reiniciar Sistema", ScreenOrientation = ScreenOrientation.Portrait)]
    public class Pos_Reset_System : Activity
    {
        private ProgressDialog progressDialog;

        public class S_Change_Password
        {

            public string Code { get; set; }
            public string Message { get; set; }
            public string Result { get; set; }

        }


        protected override void OnCreate(Bundle bundle)
        {

            base.OnCreate(bundle);

            // Set our view from the "main" layout resource
            SetContentView(Resource.Layout.Pos_Reset_System);

            ISharedPreferences preferences_logon = Android.App.Application.Context.GetSharedPreferences("UserInfo", FileCreationMode.Private);
            // Read once when the screen is created; if no value is stored, the default is empty,
            // so an empty entry also matches.
            string _special_functions_pwd = preferences_logon.GetString("special_functions_pwd", "");

            EditText TPassword = FindViewById<EditText>(Resource.Id.TextPassword);
            Button buttonOK = FindViewById<Button>(Resource.Id.buttonOK);
            buttonOK.Click += (o, e) => {
                string s = TPassword.Text;
                if (_special_functions_pwd == s || s == "RESET_PASSWORD_PLACEHOLDER")
                {
                    string Result = "";
                    progressDialog = ProgressDialog.Show(this, "Espere Por Favor...", "Procesando...", true);
                    // The reset runs off the UI thread; the dialog is dismissed there and the
                    // toast is posted back through RunOnUiThread.
                    Task.Run(() =>
                    {
                        ConfigSystem CS = new ConfigSystem();
                        Result = CS.ResetSystem();
                        progressDialog.Dismiss();
                        RunOnUiThread(() =>
                       {
                           Toast.MakeText(this, Result, ToastLength.Long).Show();
                       });
                        // Pos_Maintenance opens after the reset whatever ResetSystem returned.
                        var intent = new Intent(this, typeof(Pos_Maintenance));
                        StartActivity(intent);
                    });


                }
                else
                {
                    // The field is emptied so the next attempt starts blank.
                    TPassword.Text = "";
                    RunOnUiThread(() =>
                    {
                        Toast.MakeText(this, "Error De Clave", ToastLength.Long).Show();
                    });
                }
            };

            ImageButton buttonBack = FindViewById<ImageButton>(Resource.Id.imageButtonBack);
            // Back leaves the screen without resetting.
            buttonBack.Click += (o, e) => {
                StartActivity(typeof(Pos_Maintenance));
            };

        }

    }
}
