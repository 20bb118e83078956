using System;
using System.Collections.Generic;

namespace MiraLor.CommandLine
{
    /// <summary>
    /// Reads "/name=value" and "-name=value" arguments; a switch without "=" such as "/ui" gets an
    /// empty value. Names are case-insensitive; other arguments are ignored.
    /// </summary>
    public class CommandLineArgumentsParser
    {
        public Dictionary<string, string> Parse(string[] args)
        {
            var result = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            foreach (string arg in args)
            {
                if (arg.Length < 2 || (arg[0] != '/' && arg[0] != '-'))
                {
                    continue;
                }

                string body = arg.Substring(1);
                int separator = body.IndexOf('=');
                if (separator < 0)
                {
                    result[body] = string.Empty;
                }
                else
                {
                    result[body.Substring(0, separator)] = body.Substring(separator + 1);
                }
            }
            return result;
        }
    }
}
