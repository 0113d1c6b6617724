/*
 * Points the TutorialData metadata loader at the "Metadata/TutorialData" path.
 */
using CoreFramework;

namespace Goth
{
	public sealed class TutorialDataLoader : MetadataLoader<TutorialData>
	{
		public TutorialDataLoader() : base("Metadata/TutorialData")
		{
		}
	}
}
