/*
 * Exposes the internal GAF animation asset as a public, serializable type.
 */
namespace GAF.Assets
{
	using System;

	[Serializable]
	public class GAFAnimationAsset : GAFInternal.Assets.GAFAnimationAssetInternal
	{
	}
}
