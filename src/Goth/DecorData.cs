// shell: to be written
using CoreFramework;
using UnityEngine;

namespace Goth
{
	public class DecorData { public enum DecorType { Side, Middle } }
}
