using UnityEngine;

namespace tk2dRuntime
{
	// In cases where the sprite collection needs to be rebuilt 
	// This allows specific data objects to force rebuild prior to use
	public interface ISpriteCollectionForceBuild
	{
		// Whether this particular instance uses this sprite collection
		// This is necessary because in a multi-scene setup, only some sprite collections
		// need to be rebuilt, not all.
		bool UsesSpriteCollection(tk2dSpriteCollectionData spriteCollection);
		
		// Build object
		void ForceBuild();
	}
}
