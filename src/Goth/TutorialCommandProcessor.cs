// shell: to be written
using CoreFramework;
using UnityEngine;

namespace Goth
{
	public class TutorialCommandProcessor : CommandProcessor { protected override bool ExecuteCommandInternal(Command command) { throw new System.NotImplementedException(); } }
}
