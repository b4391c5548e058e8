// Stand-in for Mono.Android's Android.Widget.Toast: shown on the host's screen for its duration.
using Android.Content;
using Android.Host;

namespace Android.Widget
{
	public enum ToastLength { Short = 0, Long = 1 }

	public class Toast : Java.Lang.Object
	{
		readonly string text;
		readonly ToastLength duration;
		Toast(string text, ToastLength duration) { this.text = text; this.duration = duration; }
		public static Toast MakeText(Context context, string text, ToastLength duration)
		{
			// Android needs only a Looper on the calling thread, not the UI thread itself.
			if (!UiLoop.IsUiThread) throw new Java.Lang.RuntimeException("Can't toast on a thread that has not called Looper.prepare()");
			return new Toast(text, duration);
		}
		public void Show() => Device.ShowToast(text, duration == ToastLength.Long ? 3500 : 2000);
	}
}
