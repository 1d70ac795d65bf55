/*
 * Reports that no patching is needed; the coroutine yields once and ends.
 */
using System.Collections;
using System.Security.Cryptography;

public class Patcher_Runtime
{
	public static IEnumerator CheckIfNeedsPatching_Coroutine()
	{
		yield return 0;
	}
	
	
	public static bool NeedsPatching()
	{
		return false;	
	}
}
