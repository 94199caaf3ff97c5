using System;
using System.IO;
using System.IO.Abstractions;
using System.Text.RegularExpressions;

namespace Client.Problems.Sync.Helper
{
    /// <summary>
    /// Builds a free path for a copy by adding or bumping a "_v&lt;number&gt;" suffix, keeping an
    /// optional "_&lt;username&gt;" tail and the file extension.
    /// </summary>
    public class UniquePathName
    {
        /// <summary>
        /// An empty username makes the lookup fall back to the OS user name with spaces replaced by
        /// dashes.
        /// </summary>
        public UniquePathName(string username="")
            : this(new FileSystem(), username)
        {
        }
        internal UniquePathName(IFileSystem fs, string userName = "")
        {
            this.fs = fs;
            this.userName = userName;
        }

        private static readonly string PREFIX = "_v";
        private static readonly uint OVERFLOW_VALUE = 999999;
        /// <summary>
        /// Matches the prefix plus one to six digits, the same range as OVERFLOW_VALUE.
        /// </summary>
        private static readonly Regex regex = new Regex(PREFIX + "[0-9]{1,6}");
        private string userName;
        private IFileSystem fs;

        /// <summary>
        /// The given path is returned unchanged when nothing exists there.
        /// </summary>
        public string GetUnique(string absolutePath)
        {
            string username = "";
            var usernameFound = false;
            if (string.IsNullOrEmpty(userName))
            {
                username = Environment.UserName.Replace(" ", "-");
            }
            else
            {
                username = userName;
            }

            var attr = FileAttributes.Normal;
            // Validate also stores the existing item's attributes, which decide between directory
            // and file handling.
            if (Validate(absolutePath, ref attr))
            {
                return absolutePath;
            }

            if (attr.HasFlag(FileAttributes.Directory))
            {
                var path = absolutePath;

                // Check if the path ends with _<username>, and strip it, if so.
                if (!string.IsNullOrEmpty(username) && absolutePath.EndsWith("_"+username))
                {
                    usernameFound = true;
                    path = path.Remove(path.Length - (username.Length + 1), username.Length + 1);
                }

                var (num, basePath) = GetRenameInfo(path);
                var newPath = basePath + GetNewVersionString(num);

                if (usernameFound)
                {
                    newPath = newPath + "_" + username;
                }

                if (Validate(newPath, ref attr))
                {
                    return newPath;
                }

                // Recurses until a free name is found; each step bumps the version, for example
                // "a_v1" to "a_v2".
                return GetUnique(newPath);
            }
            else
            {
                // The extension is kept aside so the version goes before it, for example "doc.txt"
                // gives "doc_v1.txt".
                var ext = fs.Path.GetExtension(absolutePath);
                var path = absolutePath.Remove(absolutePath.Length - ext.Length, ext.Length);

                // Check if the path ends with _<username>, and strip it, if so.
                if (path.EndsWith("_" + username))
                {
                    usernameFound = true;
                    path = path.Remove(path.Length - (username.Length + 1), username.Length + 1);
                }

                var (num, basePath) = GetRenameInfo(path);
                var newPath = basePath + GetNewVersionString(num);

                if (usernameFound)
                {
                    newPath = newPath + "_" + username;
                }

                newPath = newPath + ext;

                if (Validate(newPath, ref attr))
                {
                    return newPath;
                }

                return GetUnique(newPath);
            }
        }

        /// <summary>
        /// Like GetUnique, but always appends "_&lt;username&gt;", for example "a.txt" gives
        /// "a_v1_user.txt".
        /// </summary>
        public string GetUniqueWithUser(string absolutePath, string userName = null)
        {
            if (string.IsNullOrEmpty(userName))
            {
                if (string.IsNullOrEmpty(this.userName))
                {
                    userName = Environment.UserName.Replace(" ", "-");
                }
                else
                {
                    userName = this.userName;
                }
            }

            var attr = FileAttributes.Normal;
            if (Validate(absolutePath, ref attr))
            {
                return absolutePath;
            }

            if (attr.HasFlag(FileAttributes.Directory))
            {
                string path;
                // Check if the path ends with _<username>, and strip it, if so.
                if (absolutePath.EndsWith("_" + userName))
                {
                    path = absolutePath.Remove(absolutePath.Length - (userName.Length + 1), userName.Length + 1);
                }
                else
                {
                    path = absolutePath;
                }
                var (num, basePath) = GetRenameInfo(path);
                var newPath = basePath + GetNewVersionString(num) + "_" + userName;

                if (Validate(newPath, ref attr))
                {
                    return newPath;
                }

                return GetUniqueWithUser(newPath, userName);
            }
            else
            {
                var ext = fs.Path.GetExtension(absolutePath);
                string path;
                // Check if the path ends with _<username>, and strip it, if so.
                if (absolutePath.Remove(absolutePath.Length - ext.Length, ext.Length).EndsWith("_" + userName))
                {
                    path = absolutePath.Remove(absolutePath.Length - (ext.Length + userName.Length + 1),
                        ext.Length + userName.Length + 1);
                }
                else
                {
                    path = absolutePath.Remove(absolutePath.Length - ext.Length, ext.Length);
                }
                var (num, basePath) = GetRenameInfo(path);
                var newPath = basePath + GetNewVersionString(num) + "_" + userName + ext;

                if (Validate(newPath, ref attr))
                {
                    return newPath;
                }

                return GetUniqueWithUser(newPath, userName);
            }
        }

        /// <summary>
        /// Returns the current version number and the path without its last suffix, or 0 and the
        /// whole path when no valid suffix ends the path.
        /// </summary>
        private static (uint, string) GetRenameInfo(string path)
        {
            /*
             * this method creates unique path for a copied object (file/folder) where it give a number for the last
             * _v suffix in sequence.
             * for example from abc_v1, it will give: abc_v2
             * If there is no suffix at all it will create: abc_v1
             * The max version is defined as OVERFLOW_VALUE (999999); after that the numbering restarts at 1
             * with an extra underscore in front of the suffix.
             */
            // Search for the index of last suffix
            var index = path.LastIndexOf(PREFIX);

            // no index found, then there is no suffix and it should return abc_v1
            if (index == -1)
                return (0, path);

            // Get the last part of the path which includes the last suffix
            var lastPart = path.Substring(index, path.Length - index);
            // search if the last suffix contains only numbers
            var match = regex.Match(lastPart);

            if (match.Success)
            {
                // abc part
                var basePath = path.Substring(0, path.Length - match.Value.Length);

                // lastPart.Remove(matched part)
                if (!string.IsNullOrEmpty(lastPart.Replace(match.Value, "")))
                    return (0, path);

                // convert matched number to int
                uint.TryParse(match.Value.Replace(PREFIX, ""), out uint number);

                return (number, basePath);
            }

            return (0, path);
        }

        private static string GetNewVersionString(uint increment)
        {
            // if nothing found, there were no _v file suffixes, so change the count to 1
            // because this will be the first found suffix
            increment += 1;
            var preVersion = "";
            // Past 999999 the count restarts at 1 behind an extra underscore, for example
            // "abc_v999999" gives "abc__v1".
            if (increment > OVERFLOW_VALUE)
            {
                increment = 1;
                preVersion = "_";
            }

            return $"{preVersion}{PREFIX}{increment}";
        }
        /// <summary>
        /// True means the path is free. On an existing path the attributes are written into attr
        /// and false is returned.
        /// </summary>
        private bool Validate(string absolutePath, ref FileAttributes attr)
        {
            try
            {
                attr = fs.File.GetAttributes(absolutePath);
            }
            catch (FileNotFoundException)
            {
                return true;
            }
            catch (DirectoryNotFoundException)
            {
                return true;
            }
            return false;

        }
    }
}
