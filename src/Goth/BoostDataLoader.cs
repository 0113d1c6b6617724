/*
 * Binds MetadataLoader of BoostData to the "Metadata/Boosts" resource path.
 */
using CoreFramework;

namespace Goth
{
	public sealed class BoostDataLoader : MetadataLoader<BoostData>
	{
		public BoostDataLoader() : base("Metadata/Boosts")
		{
		}
	}
}
