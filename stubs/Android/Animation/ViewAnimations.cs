// Stand-in for Mono.Android's Android.Views.Animations: the interpolators.
using System;

namespace Android.Views.Animations
{
	public interface IInterpolator : Android.Animation.ITimeInterpolator
	{
	}

	/// <summary>Starts and ends slowly, fastest in the middle.</summary>
	public class AccelerateDecelerateInterpolator : Java.Lang.Object, IInterpolator
	{
		public float GetInterpolation(float input) => (float)(Math.Cos((input + 1) * Math.PI) / 2.0 + 0.5);
	}

	internal class LinearInterpolator : Java.Lang.Object, IInterpolator
	{
		public float GetInterpolation(float input) => input;
	}
}
