using System;
using System.Text;
using UnityEngine;

/// <summary>
/// Supplies static functions to encode/decode text as base64 and other things for adding RPC support through that.
/// </summary>
public class StringUtils
{
    /// <summary>
    /// Encodes text to the UTF8 encoding and then converts it to a base64 encoded string.
    /// </summary>
    /// <param name='toEncode'>
    /// Text to encode as base64.
    /// </param>
    /// <returns>
    /// The base64 encoded text.
    /// </returns>
    public static string EncodeToBase64(string toEncode)
    {
        byte[] bytes = Encoding.UTF8.GetBytes (toEncode);
        string returnStr = Convert.ToBase64String(bytes);
        return returnStr;
    }
    
    /// <summary>
    /// Decodes text from base64 encoding and then from UTF8 encoding to normal text.
    /// </summary>
    /// <param name='encodedData'>
    /// Text to decode from base64 and UTF8.
    /// </param>
    /// <returns>
    /// The decoded text.
    /// </returns>
    public static string DecodeFromBase64(string encodedData)
    {
        byte[] bytes = Convert.FromBase64String(encodedData);
        string returnStr = Encoding.UTF8.GetString(bytes);
        
        return returnStr;
    }
    
    public static string ColorToHexString(Color color)
	{
    	// Channels are truncated, not rounded, e.g. 0.999 gives 254 (FE), and each must be within
    	// 0..1 to give two hex digits.
    	return string.Format("#{0:X2}{1:X2}{2:X2}{3:X2}", (int)(color.r * 255), (int)(color.g * 255), (int)(color.b * 255), (int)(color.a * 255));
	}
    
    /// <summary>
    /// Returns the specified amount of seconds as a string with the format "m:s.ms". Negative minutes uses the ceiling.
    /// </summary>
    /// <param name='timeSeconds'>
    /// The amount of seconds to format as a string.
    /// </param>
    /// <returns>
    /// The specified amount of seconds as a string with the format "m:s.ms".
    /// </returns>
    public static string GetTimeString(float timeSeconds)
    {
        int minutes;
        

        // Flooring for positive and ceiling for negative both truncate towards zero, so -90 s
        // gives -1 minutes.
        if(timeSeconds > 0f)
            minutes = Mathf.FloorToInt(timeSeconds / 60f);
        else
            minutes = Mathf.CeilToInt(timeSeconds / 60f);

        // The remainder keeps the sign of the input, e.g. -90 gives -30, printed as "-1:-30.00".
        float seconds = timeSeconds % 60f;

        // Seconds are rounded to two places, so 59.999 prints as "0:60.00".
        return string.Format("{0:0}:{1:00.00}", minutes, seconds);
    }
    
    /// <summary>
    /// Returns the specified amount of seconds as a string with the format "m:s". Negative minutes uses the ceiling.
    /// </summary>
    /// <param name='timeSeconds'>
    /// The amount of seconds to format as a string.
    /// </param>
    /// <returns>
    /// The specified amount of seconds as a string with the format "m:s".
    /// </returns>
    public static string GetTimeStringShort(float timeSeconds)
    {
        int minutes;
        
        
        if(timeSeconds > 0f)
            minutes = Mathf.FloorToInt(timeSeconds / 60f);
        else
            minutes = Mathf.CeilToInt(timeSeconds / 60f);
        
        float seconds = timeSeconds % 60f;
        
        // Seconds are rounded, not truncated, so 59.6 prints as "0:60".
        return string.Format("{0:0}:{1:00}", minutes, seconds);
    }

	/// <summary>
	/// Returns the time difference as a string. Uses either plus or minus depending on whether the time was added or removed.
	/// Note that a negative time does not remove time, but instead the string returned will be negative, demonstrating that it
	/// removes time in the sense of a stopwatch. If you want it to remove time, make the time positive.
	/// </summary>
	/// <param name="timeSeconds"></param>
	/// <returns>The specified amount of seconds as a string with the format "+m:s.ms" or "-m:s.ms".</returns>
	public static string GetTimeDiffString(float timeSeconds)
	{
		// Zero counts as positive and gets "+".
		char sign = timeSeconds < 0 ? '-' : '+';
        int minutes = Mathf.FloorToInt(Mathf.Abs(timeSeconds) / 60f);

        // Sign is printed once; minutes and seconds use absolute values, e.g. -75.5 gives
        // "-1:15.50".
        float seconds = Mathf.Abs(timeSeconds) % 60f;

        return string.Format("{2}{0:0}:{1:00.00}", minutes, seconds, sign);
	}

	/// <summary>
	/// Returns the time difference shortened as a string. Uses either plus or minus depending on whether the time was added or removed.
	/// Note that a negative time does not remove time, but instead the string returned will be negative, demonstrating that it
	/// removes time in the sense of a stopwatch. If you want it to remove time, make the time positive.
	/// </summary>
	/// <param name="timeSeconds"></param>
	/// <returns>The specified amount of seconds as a string with the format "+s" or "-s" or "+m:s".</returns>
	public static string GetTimeDiffStringShort(float timeSeconds)
	{
        char sign = timeSeconds < 0 ? '-' : '+';

        // Every negative value takes this branch, so negatives never show minutes, e.g. -75 gives
        // "-75.00".
        if(timeSeconds < 60)
            return string.Format("{1}{0:0.00}", Mathf.Abs(timeSeconds), sign);

        int minutes;
        
        
        if(timeSeconds > 0f)
            minutes = Mathf.FloorToInt(Mathf.Abs(timeSeconds) / 60f);
        else
            minutes = Mathf.CeilToInt(Mathf.Abs(timeSeconds) / 60f);
        
        float seconds = Mathf.Abs(timeSeconds) % 60f;
        
        return string.Format("{2}{0:0}:{1:00.00}", minutes, seconds, sign);
    }
}
