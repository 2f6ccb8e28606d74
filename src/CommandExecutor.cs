/*
 * Runs a single statement against Oracle. It opens its own connection from the ConnectionString
 * argument, replaces the &&N placeholders with numbered arguments, and executes the statement as a
 * non-query. Only Oracle errors numbered 942 or 29913 are printed and passed over. Any other
 * exception leaves Execute and, through Program, stops the remaining commands.
 */
using System;
using System.Linq;
using System.Text.RegularExpressions;
using Oracle.ManagedDataAccess.Client;

namespace MinoDor
{
    public class CommandExecutor
    {
        public string Command { get; }
        public ArgsHelper ArgsHelper { get; }

        public CommandExecutor(string command, ArgsHelper argsHelper)
        {
            Command = command;
            ArgsHelper = argsHelper;
        }
        public void Execute()
        {
            using (OracleConnection conn = new OracleConnection(ArgsHelper.ConnectionString))
            {
                conn.Open();
                using OracleCommand command = new OracleCommand(GetSubstitutedCommand(), conn);

                try
                {
                    int affectedRows = command.ExecuteNonQuery();
                    Console.WriteLine($"Affected Rows: {affectedRows}.");
                }
                catch (OracleException e) when (e.Number == 942 || e.Number == 29913)
                {
                    Console.WriteLine(e.Message);
                }
            }
        }

        private string GetSubstitutedCommand()
        {
            // The raw command is always printed, but the substituted text further down is printed
            // only when at least one placeholder was found.
            Console.WriteLine(Command);
            // The pattern is greedy on digits, so "&&12" is taken as argument 12, never argument 1
            // followed by "2"; longer matches are replaced first, so "&&1" cannot rewrite "&&12".
            var m = Regex.Matches(Command, @"&&\d+");
            if (m.Count == 0)
                return Command;

            var ret = Command;
            foreach(Match match in m.OrderByDescending(x => x.Length))
            {
                // Because the pattern matches only digits, TryParse fails only when the number
                // overflows an int, as in "&&99999999999", and that aborts the run.
                if(!int.TryParse(match.Value.Replace("&&",""), out int idx))
                    throw new Exception($"Bad substitute parameter {match.Value}.");
                // Replace rewrites every occurrence at once, so a repeated placeholder is handled
                // on its first match. When the numbered argument is missing, the indexer returns
                // null and string.Replace removes the placeholder.
                ret = ret.Replace(match.Value, ArgsHelper[idx]);
            }
            Console.WriteLine(ret);
            return ret;
        }

    }
}
