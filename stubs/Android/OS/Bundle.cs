// Stand-in for Mono.Android's Android.OS: Bundle, IParcelable, Build, Environment, SystemClock.
using System;
using System.Collections.Generic;

namespace Android.OS
{
	public interface IParcelable : Android.Runtime.IJavaObject { }

	public sealed class Bundle : Java.Lang.Object, IParcelable
	{
		readonly Dictionary<string, object> values = new Dictionary<string, object>();
		public Bundle() { }
		internal void Put(string key, object value) => values[key] = value;
		internal object Get(string key) => key != null && values.TryGetValue(key, out var v) ? v : null;
		public ICollection<string> KeySet() => values.Keys;
		/// <summary>
		/// A null key throws here, as Dictionary does, while Android's Bundle accepts null keys.
		/// </summary>
		public bool ContainsKey(string key) => values.ContainsKey(key);
		public string GetString(string key) => Get(key) as string;
	}
}
