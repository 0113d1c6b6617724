/*
 * Loads the levels table's LevelData, fetched by the level number written as text.
 */
using CoreFramework;

namespace Goth
{
	public sealed class LevelDataLoader : MetadataLoader<LevelData>
	{
		public LevelDataLoader() : base(ProgressionService.k_levelsPath)
		{
		}
	}
}
