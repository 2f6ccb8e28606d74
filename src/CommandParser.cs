/*
 * Reads the script file line by line and builds statements from it. Blank lines and lines that
 * start with an ignored prefix are dropped, and lines are gathered until one ends with the
 * delimiter. GetCommands is an iterator, so the file is opened only on the first enumeration and
 * stays open while the caller runs each yielded statement.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace MinoDor
{
    public class CommandParser
    {
        public ArgsHelper ArgsHelper { get; }

        /// <summary>
        /// Matching is by uppercase prefix, so entries must be uppercase, and a line such as
        /// "REMOVE ..." or "SETUP ..." is also dropped.
        /// </summary>
        public List<string> IgnoreCommands { get; } = new List<string>();

        public CommandParser(ArgsHelper argsHelper)
        {
            ArgsHelper = argsHelper;
            IgnoreCommands.Add("REM");
            IgnoreCommands.Add("SET");
            IgnoreCommands.Add("SPOOL");
            IgnoreCommands.Add("EXIT");
            IgnoreCommands.Add("--");
        }

        public IEnumerable<string> GetCommands()
        {
            using (StreamReader fs = File.OpenText(ArgsHelper.FileName))
            {
                StringBuilder sb = new StringBuilder();
                while (!fs.EndOfStream)
                {
                    string line = fs.ReadLine()?.Trim();
                    if (string.IsNullOrEmpty(line))
                        continue;

                    // Inside a statement a line starting with SET is its SET clause (as in a
                    // multi-line UPDATE), not a SQL*Plus command.
                    if (ShouldIgnore(line) && !(sb.Length > 0 && line.ToUpper().StartsWith("SET")))
                        continue;
                    // The delimiter counts only at the end of a trimmed line, so a delimiter in
                    // the middle of a line never splits a statement.
                    bool endOfCommand = line.EndsWith(ArgsHelper.Delimiter);

                    if (endOfCommand)
                        line = line.Substring(0, line.Length - ArgsHelper.Delimiter.Length);

                    // Lines keep their breaks. For example, "UPDATE t" followed by "SET a = 1;"
                    // yields "UPDATE t\r\nSET a = 1\r\n" on Windows.
                    sb.AppendLine(line);
                    if (endOfCommand)
                    {
                        yield return sb.ToString();
                        sb.Clear();
                    }
                }
                // Text after the last delimiter is still returned as a final statement.
                if (sb.Length > 0)
                    yield return sb.ToString();
            }
        }

        private bool ShouldIgnore(string line)
        {
            line = line.ToUpper();
            return IgnoreCommands.Any(c => line.StartsWith(c));
        }
    }
}
