/*
 * The Android launch activity starts the Forms app and returns picked images to shared code.
 * OnCreate stores itself in Instance, locks small screens to landscape, initializes the media
 * plugin, and then starts Forms. OnActivityResult completes PickImageTaskCompletionSource with a
 * stream or null.
 */
using System;
using System.IO;
using System.Threading.Tasks;

using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Net;
using Android.OS;
using Android.Provider;
using Android.Runtime;
using Android.Util;
using Plugin.Media;
using Plugin.Permissions;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

namespace WelneVik.Droid
{
	[Activity (Label = "WelneVik", Icon = "@drawable/icon", Theme = "@style/MainTheme", MainLauncher = true, ConfigurationChanges = ConfigChanges.ScreenSize | ConfigChanges.Orientation)]
    public class MainActivity : FormsAppCompatActivity
	{
        public static readonly int PickImageId = 1000;

        /// <summary>
        /// Assign this before starting a pick, because OnActivityResult calls SetResult on it, and
        /// SetResult throws on an already completed source.
        /// </summary>
        public TaskCompletionSource<Stream> PickImageTaskCompletionSource { set; get; }

        public static MainActivity Instance { private set; get; }


        protected override async void OnCreate (Bundle bundle)
		{
            Instance = this;
            FormsAppCompatActivity.TabLayoutResource = Resource.Layout.Tabs;
            FormsAppCompatActivity.ToolbarResource = Resource.Layout.Toolbar;

            base.OnCreate(bundle);
            DisplayMetrics metrics = new DisplayMetrics();
            WindowManager.DefaultDisplay.GetMetrics(metrics);
            float widthInches = metrics.WidthPixels / metrics.Xdpi;
            float heightInches = metrics.HeightPixels / metrics.Ydpi;
            double diagonalInches = Math.Sqrt((widthInches * widthInches) + (heightInches * heightInches));
            // Pixels divided by dpi give inches. For example, 1080×1920 px at 400 dpi is 2.7 by
            // 4.8 inches, a diagonal of about 5.5, so the screen becomes landscape.
            if (diagonalInches < 6.0)
            {
                this.RequestedOrientation = ScreenOrientation.Landscape;
            }
            // Because OnCreate is async void, Android regains control at this await, and
            // Forms.Init and LoadApplication run only after the plugin finishes.
            await CrossMedia.Current.Initialize();

            global::Xamarin.Forms.Forms.Init (this, bundle);

            LoadApplication (new App ());
		}

        public static bool isPad(Context context)
        {
            // This masks the size bits of ScreenLayout, so only large and extra-large size classes
            // return true.
            return (context.Resources.Configuration.ScreenLayout & Android.Content.Res.ScreenLayout.SizeMask) >= Android.Content.Res.ScreenLayout.SizeLarge;
        }

        public override void OnRequestPermissionsResult(int requestCode, string[] permissions, [GeneratedEnum] Android.Content.PM.Permission[] grantResults)
        {
            base.OnRequestPermissionsResult(requestCode, permissions, grantResults);
            PermissionsImplementation.Current.OnRequestPermissionsResult(requestCode, permissions, grantResults);
        }

        protected override void OnActivityResult(int requestCode, Android.App.Result resultCode, Intent data)
        {
            base.OnActivityResult(requestCode, resultCode, data);

            if (requestCode == PickImageId)
            {
                // A cancelled pick or missing data completes the task with null, so awaiting code
                // must handle a null stream.
                if ((resultCode == Result.Ok) && (data != null))
                {
                    Android.Net.Uri uri = data.Data;
                    Stream stream = ContentResolver.OpenInputStream(uri);

                    // Set the Stream as the completion of the Task
                    PickImageTaskCompletionSource.SetResult(stream);
                }
                else
                {
                    PickImageTaskCompletionSource.SetResult(null);
                }
            }
        }

	}
}
