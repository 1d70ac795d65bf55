/*
 * Declares two quality levels, Mobile (0, the default) and Standard.
 */
namespace AmplifyColor
{
	public enum Quality
	{
		Mobile,
		Standard
	}
}
