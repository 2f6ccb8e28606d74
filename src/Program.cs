/*
 * Serves as the console entry point. With no arguments it prints usage. Otherwise it logs the
 * settings, then reads and runs the statements one after another, all sharing one ArgsHelper. Any
 * exception that reaches Main is printed and ends the run without rethrowing.
 */
using System;

namespace MinoDor
{
    internal class Program
    {
        private static void Main(string[] args)
        {
            ArgsHelper argsHelper = new ArgsHelper(args);

            try
            {
                if (argsHelper.NoArgs)
                {
                    Console.WriteLine("Please provide arguments");
                    Console.WriteLine(@"minodor file.sql ConnectionString:""string"" Delimiter:;");
                }
                else
                {
                    LogArgs(argsHelper);
                    ProcessCommands(argsHelper);
                }
            }
            catch (Exception e)
            {
                Console.WriteLine(e.Message);
            }
        }

        private static void LogArgs(ArgsHelper ah)
        {
            Console.WriteLine($"File: {ah.FileName}");
            Console.WriteLine($"ConnectionString: {ah.ConnectionString}");
            Console.WriteLine($"Delimiter: {ah.Delimiter}");
            Console.WriteLine("");
        }
        private static void ProcessCommands(ArgsHelper ah)
        {
            CommandParser parser = new CommandParser(ah);
            // The parser yields lazily, so each statement runs before the next one is read. Every
            // Execute call opens and closes its own connection.
            foreach (string command in parser.GetCommands())
            {
                CommandExecutor commandExecutor = new CommandExecutor(command, ah);
                commandExecutor.Execute();
                Console.WriteLine("");
            }
        }
    }
}
