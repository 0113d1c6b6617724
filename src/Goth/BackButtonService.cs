using System;
using CoreFramework;
using UnityEngine;

namespace Goth
{
	/// <summary>
	/// Raises OnBackButtonPressed on the frame the device's back key (Escape) goes down.
	/// </summary>
	public sealed class BackButtonService : Service
	{
		public event Action OnBackButtonPressed;

		public override void ServiceUpdate()
		{
			if (Input.GetKeyDown(KeyCode.Escape))
			{
				OnBackButtonPressed.SafeInvoke();
			}
		}
	}
}
