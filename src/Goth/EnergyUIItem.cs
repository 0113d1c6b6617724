/*
 * Shows the Energy currency of the energy service's bank account as value/max, for example "3/5".
 * The text changes only when RefreshEnergyAmount is called, and Initialise must run first to fetch
 * the service.
 */
using CoreFramework;
using TMPro;
using UnityEngine;

namespace Goth
{
	/// <summary>
	/// The player's energy, "value/max".
	/// </summary>
	public sealed class EnergyUIItem : MonoBehaviour
	{
		private const string k_energyId = "Energy";

		[SerializeField] private TextMeshProUGUI m_textEnergy = null;

		private EnergyService m_energyService;

		public void Initialise(bool inLevel)
		{
			m_energyService = GlobalDirector.Service<EnergyService>();
			RefreshEnergyAmount();
		}

		public void RefreshEnergyAmount()
		{
			CurrencyItem energy;
			m_energyService.m_bankAccount.GetCurrencyItem(k_energyId, out energy);
			m_textEnergy.text = string.Format("{0}/{1}", energy.m_value, energy.m_maxValue);
		}
	}
}
