// Stand-in for AndHUD (AndroidHUD): the spinner is a dialog shown through the Android stand-in's Dialog (so
// it is on the screen until dismissed or cancelled), the toast goes through Android.Widget.Toast.
using System;
using Android.App;
using Android.Content;
using Android.Views;
using Android.Widget;

namespace AndroidHUD
{
	public enum MaskType
	{
		Clear = 2,
		Black
	}

	public class AndHUD
	{
		static readonly AndHUD shared = new AndHUD ();
		TextView statusView;

		public static AndHUD Shared { get { return shared; } }

		public Dialog CurrentDialog { get; private set; }

		/// <summary>Shows the spinner (a progress of -1) with its status text until Dismiss, the timeout or,
		/// when there is a cancel callback, Back.</summary>
		public void Show (Context context, string status = null, int progress = -1, MaskType maskType = MaskType.Black,
			TimeSpan? timeout = null, Action clickCallback = null, bool centered = true, Action cancelCallback = null)
		{
			RunOnUiThread (context, () => {
				if (CurrentDialog != null && CurrentDialog.IsShowing && CurrentDialog.Context == context) {
					statusView.Text = status ?? "";
					statusView.Visibility = string.IsNullOrEmpty (status) ? ViewStates.Gone : ViewStates.Visible;
				} else {
					DismissCurrent ();
					var dialog = new Dialog (context);
					var root = new LinearLayout (context) { Orientation = Orientation.Vertical };
					root.AddView (new HudSpinner (context));
					statusView = new TextView (context) { Text = status ?? "" };
					statusView.Visibility = string.IsNullOrEmpty (status) ? ViewStates.Gone : ViewStates.Visible;
					root.AddView (statusView);
					if (clickCallback != null)
						root.Click += (s, e) => clickCallback ();
					dialog.SetContentView (root);
					dialog.SetCancelable (cancelCallback != null);
					if (cancelCallback != null)
						dialog.CancelEvent += (s, e) => cancelCallback ();
					CurrentDialog = dialog;
					dialog.Show ();
				}
				if (timeout.HasValue && timeout.Value > TimeSpan.Zero) {
					var shown = CurrentDialog;
					statusView.PostDelayed (() => { if (CurrentDialog == shown) DismissCurrent (); }, (long)timeout.Value.TotalMilliseconds);
				}
			});
		}

		/// <summary>Shows the status text as a toast for the timeout (short up to two seconds, else long).</summary>
		public void ShowToast (Context context, string status, MaskType maskType = MaskType.Black, TimeSpan? timeout = null,
			bool centered = true, Action clickCallback = null, Action cancelCallback = null)
		{
			var length = timeout.HasValue && timeout.Value > TimeSpan.FromSeconds (2) ? ToastLength.Long : ToastLength.Short;
			RunOnUiThread (context, () => Toast.MakeText (context, status, length).Show ());
		}

		public void Dismiss (Context context = null)
		{
			RunOnUiThread (context ?? CurrentDialog?.Context, DismissCurrent);
		}

		void DismissCurrent ()
		{
			var dialog = CurrentDialog;
			CurrentDialog = null;
			statusView = null;
			if (dialog != null && dialog.IsShowing)
				dialog.Dismiss ();
		}

		static void RunOnUiThread (Context context, Action action)
		{
			var activity = context as Activity;
			if (activity != null)
				activity.RunOnUiThread (action);
			else
				action ();
		}

		/// <summary>The spinning wheel, shown on the host's screen as "(spinner)".</summary>
		class HudSpinner : View
		{
			public HudSpinner (Context context) : base (context)
			{
			}

			public override string ScreenText { get { return "(spinner)"; } }
		}
	}
}
