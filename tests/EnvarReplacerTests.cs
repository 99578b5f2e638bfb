/*
 * Tests the EnvarReplace program end to end by starting its built dll with dotnet in a child
 * process, then checking what it prints and how it rewrites the given file.
 */
using System;
using System.Diagnostics;
using System.IO;
using Xunit;

namespace EnvarReplace.Tests
{
	public class EnvarReplacerTests
	{
		// Runs the built program as its users do, with the variables set on that process only.
		static String Run(String file, params (String name, String value)[] variables)
		{
			ProcessStartInfo info = new ProcessStartInfo("dotnet") { WorkingDirectory = AppContext.BaseDirectory, RedirectStandardOutput = true };
			info.ArgumentList.Add("EnvarReplace.dll");
			if (file != null)
				info.ArgumentList.Add(file);
			foreach ((String name, String value) in variables)
				info.Environment[name] = value;
			using (Process p = Process.Start(info))
			{
				// Read all output before waiting, so a full redirected pipe cannot block the child
				// from exiting.
				String output = p.StandardOutput.ReadToEnd();
				p.WaitForExit();
				return output;
			}
		}

		[Fact]
		public void NoArgumentPrintsUsage()
		{
			Assert.Contains("Usage: EnvarReplace <File (in,out)>", Run(null));
		}

		[Fact]
		public void MissingFilePrintsErrorAndLeavesNoFile()
		{
			String fn = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".txt");
			Assert.Contains("Could not find file '" + fn + "'", Run(fn));
			Assert.False(File.Exists(fn));
		}

		[Fact]
		public void ReplacesVariablesInPlace()
		{
			String fn = Path.GetTempFileName();
			File.WriteAllText(fn, "a $X$ b $Y$ c [$ENVAR_UNSET$] $ 5\nd $X$\n");
			Run(fn, ("X", "1"), ("Y", "2"), ("ENVAR_UNSET", null));
			Assert.Equal("a 1 b 2 c [] $ 5\nd 1\n", File.ReadAllText(fn));
			File.Delete(fn);
		}
	}
}
