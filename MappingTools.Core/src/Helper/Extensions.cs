using System;
using System.Collections.Specialized;
using System.IO;

namespace MappingTools.Core.Helper
{
    /// <summary>
    /// Extension helpers for paths and for turning plain values into Guid keys.
    /// </summary>
    public static class Extensions
    {
        /// <summary>
        /// Creates a relative path from one file or folder to another.
        /// </summary>
        /// <param name="fromDirectory">Contains the directory that defines the start of the relative path.</param>
        /// <param name="toPath">Contains the path that defines the endpoint of the relative path.</param>
        /// <returns>The relative path from the start directory to the end path.</returns>
        public static string RelativePathTo(this string fromDirectory, string toPath)
        {
            if (fromDirectory == null) throw new ArgumentNullException("fromDirectory");
            if (toPath == null) throw new ArgumentNullException("toPath");

            // The root check runs only when both paths are rooted; otherwise the segment walk
            // decides.
            bool isRooted = (Path.IsPathRooted(fromDirectory) && Path.IsPathRooted(toPath));

            if (isRooted)
            {
                bool isDifferentRoot = (string.Compare(Path.GetPathRoot(fromDirectory), Path.GetPathRoot(toPath), StringComparison.OrdinalIgnoreCase) != 0);

                // Paths on different roots have no relative form, so the target comes back
                // unchanged.
                if (isDifferentRoot) return toPath;
            }

            StringCollection relativePath = new StringCollection();
            string[] fromDirectories = fromDirectory.Split(Path.DirectorySeparatorChar);
            string[] toDirectories = toPath.Split(Path.DirectorySeparatorChar);

            int length = Math.Min(fromDirectories.Length, toDirectories.Length);

            int lastCommonRoot = -1;

            // find common root
            for (int x = 0; x < length; x++)
            {
                if (string.Compare(fromDirectories[x], toDirectories[x], true) != 0)
                    break;

                lastCommonRoot = x;
            }
            // No shared first segment also returns the target as given.
            if (lastCommonRoot == -1) return toPath;

            // add relative folders in from path
            for (int x = lastCommonRoot + 1; x < fromDirectories.Length; x++)
                if (fromDirectories[x].Length > 0) relativePath.Add("..");

            // add to folders to path
            for (int x = lastCommonRoot + 1; x < toDirectories.Length; x++)
                relativePath.Add(toDirectories[x]);

            // convert to relative string
            var results = new string[relativePath.Count];
            relativePath.CopyTo(results, 0);

            return string.Join(Path.DirectorySeparatorChar.ToString(), results);
        }

        /// <summary>
        /// The 8 tick bytes fill the first half of the Guid and the rest stays zero. Byte order
        /// follows BitConverter, so it is the machine's endianness.
        /// </summary>
        public static Guid ToGuid(this DateTime dateTime)
        {
            byte[] bytes = BitConverter.GetBytes(dateTime.Ticks);
            byte[] buffer = new byte[16];
            Array.Copy(bytes, buffer, Math.Min(bytes.Length, buffer.Length));
            return new Guid(buffer);
        }

        /// <summary>
        /// Only the first 4 bytes carry the value, so an int and a DateTime or double can map to
        /// the same Guid.
        /// </summary>
        public static Guid ToGuid(this int value)
        {
            byte[] bytes = BitConverter.GetBytes(value);
            byte[] buffer = new byte[16];
            Array.Copy(bytes, buffer, Math.Min(bytes.Length, buffer.Length));
            return new Guid(buffer);
        }

        /// <summary>
        /// The 8 bytes of the double's bit pattern are used, so 0.0 and -0.0 give different Guids.
        /// </summary>
        public static Guid ToGuid(this double value)
        {
            byte[] bytes = BitConverter.GetBytes(value);
            byte[] buffer = new byte[16];
            Array.Copy(bytes, buffer, Math.Min(bytes.Length, buffer.Length));
            return new Guid(buffer);
        }
    }
}
