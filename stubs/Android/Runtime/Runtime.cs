// Stand-in for Mono.Android's Android.Runtime: the binding attributes and handle types.
using System;

namespace Android.Runtime
{
	public enum JniHandleOwnership { DoNotTransfer = 0 }

	public interface IJavaObject : IDisposable
	{
		IntPtr Handle { get; }
	}

	[AttributeUsage(AttributeTargets.Class | AttributeTargets.Interface | AttributeTargets.Method | AttributeTargets.Property | AttributeTargets.Constructor | AttributeTargets.Field, AllowMultiple = false)]
	public sealed class RegisterAttribute : Attribute
	{
		public RegisterAttribute(string name) { Name = name; }
		public RegisterAttribute(string name, string signature, string connector) { Name = name; }
		public string Name { get; }
	}
}

namespace Android.Runtime
{
	/// <summary>The JNI calls the app makes. There is no Java VM here: classes and fields are never found (0).</summary>
	public static class JNIEnv
	{
		public static IntPtr FindClass(string classname) => IntPtr.Zero;
		public static IntPtr GetFieldID(IntPtr jclass, string name, string sig) => IntPtr.Zero;
		public static void SetField(IntPtr jobject, IntPtr jfieldID, IntPtr val) { }
	}
}
