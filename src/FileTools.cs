/*
 * Thin wrappers over System.IO.File that read, write or test for a whole text file by path.
 */
using System.IO;

public static class FileTools {
	public static string Read (string path) {
				return File.ReadAllText (path);
		}

		public static void Write (string path, string contents) {
				File.WriteAllText (path, contents);
		}

		public static bool Exists (string path) {
				return File.Exists (path);
		}
}
