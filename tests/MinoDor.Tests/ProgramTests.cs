/*
 * Runs the MinoDor console program in-process and checks the text it prints. Run calls the entry
 * point of the assembly that defines ArgsHelper with Console.Out pointed at a StringWriter, and
 * RunScript first writes the script and a SQLite database path into a new temporary directory, so
 * each test starts on an empty database. The tests then count or match pieces of that output,
 * while ArgsHelperRules checks argument parsing directly.
 */
using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using MinoDor;
using Xunit;

namespace MinoDor.Tests
{
    // All tests sit in one class so that xunit runs them one at a time: Console output is process-wide.
    public class ProgramTests
    {
        private static string Run(params string[] args)
        {
            var output = new StringWriter();
            var previous = Console.Out;
            Console.SetOut(output);
            try
            {
                // Main takes a string array, so the whole array is passed as the single element of
                // the object array.
                typeof(ArgsHelper).Assembly.EntryPoint.Invoke(null, new object[] { args });
            }
            finally
            {
                // Restoring in finally keeps later tests from writing into this test's writer when
                // the entry point throws.
                Console.SetOut(previous);
            }
            return output.ToString();
        }

        private static string RunScript(string script, params string[] args)
        {
            string dir = Directory.CreateTempSubdirectory("minodor").FullName;
            string file = Path.Combine(dir, "script.sql");
            File.WriteAllText(file, script);
            string connection = "ConnectionString:Data Source=" + Path.Combine(dir, "test.db");
            // The order is the script path, then the connection argument, then any extra arguments
            // such as "1:one" or "Delimiter:/".
            return Run(new[] { file, connection }.Concat(args).ToArray());
        }

        private static int Count(string text, string part)
        {
            // Escaping makes the dot in "Affected Rows: 1." match only a literal dot.
            return Regex.Matches(text, Regex.Escape(part)).Count;
        }

        [Fact]
        public void NoArgumentsPrintsUsage()
        {
            string output = Run();

            Assert.Contains("Please provide arguments", output);
            Assert.Contains("minodor file.sql ConnectionString:\"string\" Delimiter:;", output);
        }

        [Fact]
        public void ScriptSkipsIgnoredLinesAndRunsEachStatement()
        {
            // The DELETE has no semicolon before EXIT, yet the final assertion expects it to run
            // and report its rows.
            string output = RunScript(
                "REM a remark\n\nSET ECHO OFF\nSPOOL out.log\n-- a comment\n" +
                "CREATE TABLE t (a INTEGER);\nINSERT INTO t\nVALUES (1);\nINSERT INTO t VALUES (2);\n" +
                "UPDATE t\nSET a = 3\nWHERE a = 1;\nDELETE FROM t\nEXIT\n");

            Assert.DoesNotContain("ECHO", output);
            Assert.Contains("INSERT INTO t" + Environment.NewLine + "VALUES (1)", output);
            // The two inserts and the UPDATE of a = 1 each touch one row, so three; the DELETE
            // then removes rows 3 and 2, giving "Affected Rows: 2."
            Assert.Equal(3, Count(output, "Affected Rows: 1."));
            Assert.EndsWith("DELETE FROM t" + Environment.NewLine + Environment.NewLine + "Affected Rows: 2."
                + Environment.NewLine + Environment.NewLine, output);
        }

        [Fact]
        public void PlaceholdersAreReplacedFromNumberedArguments()
        {
            // "&&12" must become "twelve", not "one" followed by "2", so placeholder 12 is not
            // read as placeholder 1.
            string output = RunScript(
                "CREATE TABLE p (a TEXT, b TEXT);\nINSERT INTO p VALUES ('&&1', '&&12');\n" +
                "DELETE FROM p WHERE a = 'one' AND b = 'twelve';\n",
                "1:one", "12:twelve");

            Assert.Contains("INSERT INTO p VALUES ('one', 'twelve')", output);
            Assert.EndsWith("Affected Rows: 1." + Environment.NewLine + Environment.NewLine, output);
        }

        [Fact]
        public void MissingTableIsPrintedAndTheRunGoesOn()
        {
            // OracleCommand reports a missing table as number 942, and this test expects the run
            // to go on afterwards.
            string output = RunScript("DELETE FROM missing;\nCREATE TABLE t (a INTEGER);\nINSERT INTO t VALUES (1);\n");

            Assert.Contains("no such table: missing", output);
            Assert.Contains("Affected Rows: 1.", output);
        }

        [Fact]
        public void OtherErrorIsPrintedOnceAndStopsTheRun()
        {
            string output = RunScript("CREATE TABLE t (a INTEGER);\nINSERT INTO t VALUS (1);\nINSERT INTO t VALUES (2);\n");

            Assert.Equal(1, Count(output, "syntax error"));
            Assert.DoesNotContain("VALUES (2)", output);
        }

        [Fact]
        public void SlashDelimiterKeepsBlockWithInnerSemicolonsTogether()
        {
            // With "/" as the delimiter, the semicolons inside the trigger body stay in one
            // statement; the insert fires the trigger, so the DELETE on log removes one row.
            string output = RunScript(
                "CREATE TABLE t (a INTEGER)/\nCREATE TABLE log (a INTEGER)/\n" +
                "CREATE TRIGGER tr AFTER INSERT ON t\nBEGIN\nINSERT INTO log VALUES (NEW.a);\nEND;\n/\n" +
                "INSERT INTO t VALUES (5)/\nDELETE FROM log WHERE a = 5/\n",
                "Delimiter:/");

            Assert.DoesNotContain("Error", output);
            Assert.EndsWith("Affected Rows: 1." + Environment.NewLine + Environment.NewLine, output);
        }

        [Fact]
        public void ArgsHelperRules()
        {
            // The key matches regardless of case, its value is split only at the first colon, the
            // earlier ConnectionString wins, and a missing numbered argument is null.
            var args = new ArgsHelper(new[] { "f.sql", "connectionstring:Data Source=a:b", "ConnectionString:other", "1:x" });

            Assert.Equal("Data Source=a:b", args.ConnectionString);
            Assert.Equal(";", args.Delimiter);
            Assert.Equal("x", args[1]);
            Assert.Null(args[2]);
        }
    }
}
