/*
 * Parses key/value text with one entry per line and the key before the first space. Also wraps a
 * string in a readable stream and strips escaped tags.
 */
using UnityEngine;
using System.IO;
using System.Collections.Generic;
using System.Text.RegularExpressions;

public class TextParser : MonoBehaviour {
    private static string commentStart = @"//";
    private static string quoteRegex = @"""";
    
    public static Dictionary<string, string> Parse(string str) {
        Dictionary<string, string> props = new Dictionary<string, string>();

        string[] split = Regex.Split( str, @"\r\n|\r|\n");
        
        foreach(string item in split) {
            
            string lineString;
            
            if(item.Contains(commentStart))
            {
            	string[] lineSplit = item.Split(new string[] {commentStart}, System.StringSplitOptions.None);
            	
            	int quoteCount = 0;
            	
            	lineString = string.Empty;
            	
                foreach(string splitPart in lineSplit)
                {
                	lineString += splitPart;
                	
                	quoteCount += Regex.Matches(splitPart, quoteRegex).Count;
                	
                	if(quoteCount % 2 != 0)
                		lineString += commentStart;
                	else
                		break;
                }
            } else
            {
            	lineString = item;	
            }
            
            // Lines without a space give a single part and are skipped, as are blank lines.
            string[] pair = lineString.Split(new char[]{' '}, 2);
            
            if (pair.Length == 2) 
			{
				string key = pair[0];
				
				// When a key repeats, the last value wins.
				if (props.ContainsKey (key)) 
                {
					props.Remove (key);
                    Debug.LogWarning(string.Format("Entry with key '{0}' already exists, overwriting...", key));
				}
				
				string value = pair [1];
				
                value = Regex.Replace( value, @"^[ \t]+|[ \t]+$", string.Empty );
                value = Regex.Replace( value, @"^" + quoteRegex + @"|" + quoteRegex + @"$", string.Empty );
                value = value.Replace( @"\n", "\n");
				
				props.Add(key, value);
            }
        }
        
        return props;
        
    }
    
    public static Stream GenerateStreamFromString(string s) {
        MemoryStream stream = new MemoryStream();
        StreamWriter writer = new StreamWriter(stream);
        writer.Write(s);
        writer.Flush();
        // Rewound so the caller reads from the start of the written text.
        stream.Position = 0;
        return stream;
    }
    
    public static string RemoveTags(string text)
    {
        int iterations = 0;
        
        while (text.IndexOf ("&lt;") != -1) 
        {
            iterations++;
            int lt = text.IndexOf ("&lt;");
            int gt = text.IndexOf ("&gt;", lt);
            
            // A "&lt;" with no "&gt;" after it is no tag and is kept, as is the rest of the text.
            if (gt == -1)
                break;
            
            // Removes from "&lt;" through the first "&gt;" after it inclusive, the 4 being the length of "&gt;".
            text = text.Remove (lt, gt-lt+4);
            
            // Caps the loop, throwing instead of running on.
            if(iterations > 100000)
                throw new UnityException("Remove Tags: Too much text!!");
        }
        
        return text;
    }
}
