// shell: to be written
using CoreFramework;
using UnityEngine;

namespace Goth
{
	public class AudioBankMetaDataLoader { }
}
