using System;
using CoreFramework;

namespace Goth
{
	/// <summary>
	/// The device's clock, in UTC.
	/// </summary>
	public sealed class GothTimeService : TimeService
	{
		public override DateTime GetUTCNow()
		{
			return DateTime.UtcNow;
		}
	}
}
