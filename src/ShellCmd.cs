using System;
using System.Diagnostics;
using System.IO;
using UnityEngine;

/// <summary>
///     Class that allows running external processes in an OS independent way.
///     All appliations, such as mono and monodevelop, running on Unity MUST
///     be in the system path.
///     
///     Sample usage:
///     
///     ShellCmd shell = new ShellCmd();
///     shell.Execute("mono", "/Assets/myAssembly.exe 2");
///
///     Console.WriteLine("{0}", shell.StandardOutput);
///     
///     if (shell.StandardError != string.Empty)
///         Debug.LogError("Error code " + shell.ExitCode + ". " + shell.StandardError);
/// </summary>
public class ShellCmd
{
    internal string StandardOutput { get; private set; }
    internal string StandardError { get; private set; }

    public ShellCmd()
    {
    }

    /// <summary>
    ///     Run specified commands in the comand line.
    /// </summary>
    /// <param name="exe">Command to run.</param>
    /// <param name="args">Arguments for the command.</param>
    /// <returns>Exit code of process.</returns>
    internal int Execute(string exe, string args)
    {
        ProcessStartInfo procStartInfo = new ProcessStartInfo(exe, args);
        // Shell execution must be off for standard output and error to be redirected.
        procStartInfo.UseShellExecute = false;
        procStartInfo.CreateNoWindow = true;
        procStartInfo.RedirectStandardOutput = true;
        procStartInfo.RedirectStandardError = true;

        Process process = null;
        StreamReader error = null;
        StreamReader result = null;

        process = System.Diagnostics.Process.Start(procStartInfo);
        // Both streams are read while the process runs, the error one alongside, so a process
        // that fills either pipe buffer is never left blocked on it.
        error = process.StandardError;
        System.Threading.Tasks.Task<string> errorText = error.ReadToEndAsync();

        result = process.StandardOutput;
        StandardOutput = result.ReadToEnd();

        StandardError = errorText.Result;
        process.WaitForExit();

        int exitCode = process.ExitCode;

        // The exit code has to be read before Close, which releases the process handle.
        process.Close();

        return exitCode;
    }
    
    ///<summary>
    /// Uses the chmod command to ensure that a shell script is executable on OSX/Linux.
    /// Won't do anything if you're running it on windows.
    ///</summary>
    ///<param name="file">file to chmod</param>
	public static void EnsureExecutable(string file)
	{
		var platform = Application.platform;
		
		if(platform == RuntimePlatform.WindowsPlayer ||
		   platform == RuntimePlatform.WindowsEditor)
			return;
		
        ShellCmd cmd = new ShellCmd();
        // Backslashes and double quotes are escaped so the path stays one quoted argument, e.g.
        // a"b becomes "a\"b".
        cmd.Execute("chmod", "+x \"" + file.Replace("\\", "\\\\").Replace("\"", "\\\"") + "\"");
	}
}
