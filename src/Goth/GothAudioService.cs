using CoreFramework;

namespace Goth
{
	/// <summary>
	/// The game's audio: banks listed under Metadata/AudioBanks, clips under Audio/&lt;bank&gt;/.
	/// </summary>
	public sealed class GothAudioService : AudioService
	{
		public GothAudioService() : base("Metadata/AudioBanks/", "Audio/")
		{
		}
	}
}
