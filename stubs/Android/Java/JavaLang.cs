// Stand-in for Mono.Android's Java.Lang binding: the Java object base, strings, JavaSystem, exceptions (and the
// Java.Interop Export attribute).
using System;
using Android.Runtime;

namespace Java.Lang
{
	public class Object : IJavaObject, IDisposable
	{
		public Object() { }
		public Object(IntPtr handle, JniHandleOwnership transfer) { }
		public IntPtr Handle => IntPtr.Zero;
		public void Dispose() { Dispose(true); }
		protected virtual void Dispose(bool disposing) { }
	}

	public sealed class String : Object, ICharSequence
	{
		readonly string value;
		public String(string value) { this.value = value ?? ""; }
		public int Length() => value.Length;
		public override string ToString() => value;
		public override bool Equals(object obj) => obj is String s && s.value == value;
		public override int GetHashCode() => value.GetHashCode();
	}

	public interface ICharSequence : IJavaObject
	{
		int Length();
		string ToString();
	}

	public class Throwable : System.Exception
	{
		public Throwable() { }
		public Throwable(string message) : base(message) { }
		public Throwable(string message, System.Exception inner) : base(message, inner) { }
	}
	public class Exception : Throwable
	{
		public Exception() { }
		public Exception(string message) : base(message) { }
	}
	public class RuntimeException : Exception
	{
		public RuntimeException() { }
		public RuntimeException(string message) : base(message) { }
	}

	public static class JavaSystem
	{
		public static long CurrentTimeMillis() => DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
		/// <summary>Ends the app as a process end would: every activity and dialog is gone; the host sees it. Like the
		/// real call it does not return (the rest of the UI message is abandoned).</summary>
		public static void Exit(int status)
		{
			Android.Host.Device.ExitApp("JavaSystem.Exit(" + status + ")");
			throw new Android.Host.ProcessExitException();
		}
	}
}

namespace Java.Lang
{
	public class IllegalStateException : RuntimeException
	{
		public IllegalStateException(string message) : base(message) { }
	}
	public class UnsupportedOperationException : RuntimeException
	{
		public UnsupportedOperationException(string message) : base(message) { }
	}
	public class IllegalArgumentException : RuntimeException
	{
		public IllegalArgumentException(string message) : base(message) { }
	}
}

namespace Java.Interop
{
	/// <summary>Marks a method the Java side (here: a web page's script) may call.</summary>
	[AttributeUsage(AttributeTargets.Method | AttributeTargets.Constructor)]
	public sealed class ExportAttribute : Attribute
	{
		public ExportAttribute() { }
		public ExportAttribute(string name) { Name = name; }
		public string Name { get; }
	}
}
