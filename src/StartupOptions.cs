using System.Collections.Generic;
using System.Text;
using UnityEngine;

/// <summary>
/// Utility class for parsing commandline parameters, so testbed can control client setup.
/// </summary>
public static class StartupOptions
{
    // Allows for faking commandline parameters during testing
    private static string[] fakeArgs = new string[0];
    /// <summary>
    /// Parsing happens once, on the first read of any property; later changes to fakeArgs are not
    /// seen.
    /// </summary>
    private static bool argsParsed = false;

    // Fields holding the default setting for each paramter
    private static bool _batchmode = false;
    private static bool _noGraphics = false;
    private static string _config = null;

    /// <summary>True if the -batchmode flag is present.</summary>
    public static bool batchmode
    {
        get { if(!argsParsed) ParseArgs(); return _batchmode; }
        private set { _batchmode = value; }
    }

    /// <summary>True if the -nographics flag is present.</summary>
    public static bool noGraphics
    {
        get { if(!argsParsed) ParseArgs(); return _noGraphics; }
        private set { _noGraphics = value; }
    }

    /// <summary>Returns the compiled config content from any -config parameter.</summary>
    public static string config
    {
        get { if(!argsParsed) ParseArgs(); return _config; }
        private set { _config = value; }
    }

    private static void ParseArgs()
    {
        argsParsed = true;

        // Generate a list of all command line arguments, including faked
        List<string> args = new List<string>();
        // The first entry is the executable path, which never matches a flag.
        args.AddRange(System.Environment.GetCommandLineArgs());
        args.AddRange(fakeArgs);

        // Loop over arguments and check agains known values
        for(int argCounter = 0; argCounter < args.Count; argCounter++)
        {
            // Unity's batchmode?
            if(args[argCounter] == "-batchmode" ||
               args[argCounter] == "-batchmode-debug")
                batchmode = true;

            // No graphics?
            if(args[argCounter] == "-nographics")
                noGraphics = true;

            // Custom config file
            if(args[argCounter] == "-config")
            {
                // Takes the next argument as the config text; if "-config" is last this index is
                // out of range and throws.
                argCounter++;

                // Split config file on newlines or semicolons
                string[] lines = args[argCounter].Split(new char[]{';', '\n'});

                // Write to string builder
                StringBuilder builder = new StringBuilder();

                for(int lineCounter = 0; lineCounter < lines.Length; lineCounter++)
                {
                    // Each piece ends up on its own trimmed line, e.g. "a 1;b 2" becomes "a 1" and
                    // "b 2" lines in the format TextParser.Parse reads.
                    builder.AppendLine(lines[lineCounter].Trim());

                    Debug.Log(lines[lineCounter].Trim());
                }

                config = builder.ToString();
            }
        }

        Debug.Log("Commandline: " + System.Environment.CommandLine);
    }
}
