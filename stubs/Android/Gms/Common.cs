// Stand-in for Google Play services' base binding (Android.Gms.Common). The app only imports the namespace;
// Play services are always present on the stand-in's device.
namespace Android.Gms.Common
{
	public sealed class ConnectionResult : Java.Lang.Object
	{
		ConnectionResult() { }
	}
}
