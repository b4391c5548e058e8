// Stand-in for Mono.Android's Java.IO.File: a path on the device's storage (here a folder of this machine).
using System.IO;

namespace Java.IO
{
	public class File : Java.Lang.Object
	{
		public File(string pathname) { Path = System.IO.Path.GetFullPath(pathname); }
		public File(File parent, string child) : this(System.IO.Path.Combine(parent.Path, child)) { }
		public string Path { get; }
		public string AbsolutePath => Path;
		public string Name => System.IO.Path.GetFileName(Path);
		public bool Exists() => System.IO.File.Exists(Path) || Directory.Exists(Path);
		public bool Mkdirs() { if (Directory.Exists(Path)) return false; Directory.CreateDirectory(Path); return true; }
		public bool Delete() { if (System.IO.File.Exists(Path)) { System.IO.File.Delete(Path); return true; } return false; }
		public override string ToString() => Path;
	}
}
