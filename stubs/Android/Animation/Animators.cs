// Stand-in for Mono.Android's Android.Animation: Animator, ValueAnimator (runs its updates over its duration
// on the UI loop, then ends) and ITimeInterpolator.
using System;
using Android.Host;

namespace Android.Animation
{
	public interface ITimeInterpolator : Android.Runtime.IJavaObject
	{
		float GetInterpolation(float input);
	}

	public abstract class Animator : Java.Lang.Object
	{
		public event EventHandler AnimationEnd;
		public abstract void Start();
		protected void RaiseAnimationEnd() => AnimationEnd?.Invoke(this, EventArgs.Empty);
	}

	public class ValueAnimator : Animator
	{
		public class AnimatorUpdateEventArgs : EventArgs
		{
			public AnimatorUpdateEventArgs(ValueAnimator animation) { Animation = animation; }
			public ValueAnimator Animation { get; }
		}

		const long FrameMillis = 16;
		long duration = 300;
		ITimeInterpolator interpolator = new Android.Views.Animations.AccelerateDecelerateInterpolator();
		long startTime;
		int run;

		public event EventHandler<AnimatorUpdateEventArgs> Update;

		public static ValueAnimator OfFloat(params float[] values) => new ValueAnimator();

		/// <summary>The interpolated fraction of the animation's time that has passed.</summary>
		public float AnimatedFraction { get; private set; }

		public ValueAnimator SetDuration(long duration)
		{
			if (duration < 0) throw new ArgumentException("Animators cannot have negative duration: " + duration);
			this.duration = duration;
			return this;
		}

		public void SetInterpolator(ITimeInterpolator value) { interpolator = value ?? new Android.Views.Animations.LinearInterpolator(); }

		/// <summary>Starts (or restarts) the animation: a frame now, then one each 16 ms until the duration is over.</summary>
		public override void Start()
		{
			int thisRun = ++run;
			startTime = UiLoop.Now;
			UiLoop.Post(() => Frame(thisRun));
		}

		void Frame(int thisRun)
		{
			if (thisRun != run) return;
			float t = duration == 0 ? 1f : Math.Min(1f, (UiLoop.Now - startTime) / (float)duration);
			AnimatedFraction = interpolator.GetInterpolation(t);
			Update?.Invoke(this, new AnimatorUpdateEventArgs(this));
			if (t < 1f) UiLoop.Post(() => Frame(thisRun), FrameMillis);
			else RaiseAnimationEnd();
		}
	}
}
