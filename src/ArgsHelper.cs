/*
 * Wraps the command-line arguments: the first one is the script path, and the others are read as
 * "Name:value" pairs whose name is matched case-insensitively. Numbered pairs such as "1:value"
 * supply the values for the command's &&N placeholders.
 */
using System;
using System.Text.RegularExpressions;

namespace MinoDor
{
    public class ArgsHelper
    {
        public string[] Args { get; }
        public ArgsHelper(string[] args)
        {
            this.Args = args;
        }

        /// <summary>
        /// Scans the arguments in order, so the first pair with a matching name wins. For example,
        /// "ConnectionString:User Id=a" yields "User Id=a". Returns null when no argument matches.
        /// </summary>
        private string GetArg(string name)
        {
            foreach (var arg in Args)
            {
                if (string.IsNullOrEmpty(arg))
                    continue;

                // The lazy pattern takes the shortest prefix without whitespace that ends at the
                // first colon, so colons inside the value stay in the value.
                var m = Regex.Matches(arg, @"^\S*?:");
                if (m.Count == 0)
                    continue;

                if (m[0].Value.ToUpper() == name.ToUpper() + ":")
                    return arg.Substring(m[0].Length);
            }
            return null;
        }

        public string FileName { get => Args.Length > 0 ? Args[0] : ""; }
        public string Delimiter { get => GetArg("Delimiter") ?? ";"; }
        public string ConnectionString { get => GetArg("ConnectionString"); }
        /// <summary>
        /// Looks up the numbered pair, so this[2] reads "2:value". It returns null when that pair
        /// is absent.
        /// </summary>
        public string this[int idx]
        {
            get => GetArg(idx.ToString());
        }

        public bool NoArgs { get => Args == null || Args.Length == 0 ; }
    }
}
