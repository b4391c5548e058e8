// Stand-in for Xamarin.Insights (analytics): a plain stand-in of a service that is not rebuilt; nothing is sent.
using Android.Content;

namespace Xamarin
{
	public static class Insights
	{
		public static void Initialize (string apiKey, Context appContext)
		{
		}
	}
}
