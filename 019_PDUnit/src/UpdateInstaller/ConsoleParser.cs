using System;
using System.Collections.Generic;
using System.Linq;

namespace UpdateInstaller
{
    /// <summary>
    /// Parser to group consecutive command parameter pairs (called subcommands)
    /// after each subcommand key.
    /// </summary>
    public class ConsoleParser
    {
        public static Result Parse(string[] input)
        {
            // Instantiate the container result in which the command line data will be stored

            Result result = new Result();

            result.Command = input[0].ToUpperInvariant();

            for (int i = 1; i < input.Length; i++)
            {

                // In case of a subcommand key is found 
                // add the subcommand object to the argument list
                if (input[i].Contains(COMMAND_SEPARAPOR))
                {
                    // Create a subcommand object
                    result.SubCommands.Add(new Result.SubCommand()
                    { Name = input[i].ToUpperInvariant() });

                    // In case the key does not relate to a command
                    // add the parameter to the latest subcommand of the list
                }
                else if (!string.IsNullOrEmpty(input[i]))
                {

                    // Attention: the data entities must not contain any omitted values
                    // otherwise the wrong values will be associated with the subcommmads!

                    var lastargument = result.SubCommands.LastOrDefault();

                    if (lastargument != null)

                        if (string.IsNullOrEmpty(lastargument.Content))
                            lastargument.Content = input[i];
                }
            }

            return result;
        }

        // The key sign that the input character is a subcommand
        public const string COMMAND_SEPARAPOR = "/";

        public class Result
        {
            // Provide the data storage for the command and the subcommand data
            public string Command { get; set; }
            public System.Collections.Generic.List<SubCommand> SubCommands => _args;
            private readonly System.Collections.Generic.List<SubCommand> _args = new System.Collections.Generic.List<SubCommand>();

            // Provide the data storage class for a subcommand and its values
            public class SubCommand
            {
                public string Name { get; set; }
                public string Content { get; set; }
            }
        }
    }
}
