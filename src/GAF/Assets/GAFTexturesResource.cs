/*
 * Public, serializable wrapper over the internal GAF textures resource, adding nothing.
 */
namespace GAF.Assets
{
	using System;

	[Serializable]
	public class GAFTexturesResource : GAFInternal.Assets.GAFTexturesResourceInternal
	{
	}
}
