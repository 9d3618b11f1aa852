// Working replacement for the UnifiedIO file plug-in: real files, with paths relative to Application.persistentDataPath.
using System.IO;

namespace UnifiedIO {
	public static class File {
		public static void CreateEmpty (string path) { System.IO.File.Create (Full (path)).Dispose (); }
		public static Stream GetWriteStream (string path) { return System.IO.File.Create (Full (path)); }
		public static Stream GetReadStream (string path) { return System.IO.File.OpenRead (Full (path)); }
		public static void Delete (string path) { System.IO.File.Delete (Full (path)); }

		internal static string Full (string path) {
			System.IO.Directory.CreateDirectory (UnityEngine.Application.persistentDataPath);
			return Path.Combine (UnityEngine.Application.persistentDataPath, path);
		}
	}

	public static class Directory {
		// The names of the files in the folder, in order.
		public static string[] EnumerateFiles (string path) {
			var names = System.IO.Directory.GetFiles (File.Full (path));
			for (int i = 0; i < names.Length; i++) names [i] = Path.GetFileName (names [i]);
			System.Array.Sort (names, System.StringComparer.Ordinal);
			return names;
		}
	}
}
