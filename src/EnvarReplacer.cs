/*
 * Rewrites a text file in place, replacing each $Name$ placeholder with the value of that
 * environment variable. Main reads the whole file named by the first argument, runs a regex
 * replace that calls ReplaceEnvironmentVariable for each match, then deletes the file and writes
 * the result back. Any exception, including a missing argument, is printed to the console as its
 * message.
 */
using System;
using System.IO;
using System.Text.RegularExpressions;

namespace EnvarReplace
{
	class EnvarReplacer
	{
		[STAThread]
		static void Main(string[] args)
		{
            String fn = null;
            String cont = null;
            System.IO.StreamReader	sIn = null;
            System.IO.StreamWriter	sOut = null;
            try
            {
                try
                {
                    // With no arguments this indexing throws, and the catch turns that into the
                    // usage text, which the outer catch prints.
                    fn = args[0];
                }
                catch
                {
                    throw new Exception("Replaces all environment variables quoted with $s with\n" +
                        "the environment variables' value in the file.\n" +
                        "Example: The system root is $SystemRoot$!\n" +
                        "Usage: EnvarReplace <File (in,out)>");
                }
                sIn = new System.IO.StreamReader(fn);
                cont = sIn.ReadToEnd();
                sIn.Close();
                // Only placeholders of the form $Name$ are replaced, where Name is letters,
                // digits or underscores. For example, $TEMP$ becomes the value of TEMP.
                cont = System.Text.RegularExpressions.Regex.Replace(cont, "\\$(?<variableName>\\w+)\\$", ReplaceEnvironmentVariable, RegexOptions.IgnoreCase | RegexOptions.ExplicitCapture);
                // The whole content is already in memory, so the same path can be rewritten.
                System.IO.File.Delete(fn);
                sOut = new StreamWriter(fn);
                sOut.Write(cont);
                sOut.Close();
            }
            catch(Exception e)
            {
                Console.WriteLine(e.Message);
            }
            finally
            {
                // These calls cover paths where an exception skipped the earlier Close; closing an
                // already closed stream has no further effect.
                if (sIn != null) sIn.Close();
                if (sOut != null) sOut.Close();
            }
		}

        static String ReplaceEnvironmentVariable(Match m)
        {
            // An unset variable gives null, so $UNSET$ is removed from the output rather than
            // kept.
            String res = Environment.GetEnvironmentVariable(m.Groups["variableName"].Value);
            if (res != null)
                return res;
            else
                return String.Empty;
        }
    }
}
