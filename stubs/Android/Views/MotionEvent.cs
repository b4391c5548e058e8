// Stand-in for Mono.Android's Android.Views.MotionEvent: the touches the host sends to a view that handles
// touches itself (a tap is Down then Up at one point).
namespace Android.Views
{
	public enum MotionEventActions { Down = 0, Up = 1, Move = 2, Cancel = 3, Outside = 4 }

	public sealed class MotionEvent : Java.Lang.Object
	{
		readonly float x, y;
		internal MotionEvent(MotionEventActions action, float x, float y) { Action = action; this.x = x; this.y = y; }
		public MotionEventActions Action { get; }
		public float GetX() => x;
	}
}
