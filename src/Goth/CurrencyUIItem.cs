using CoreFramework;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Goth
{
	/// <summary>
	/// Shows the balance of one currency of the player's bank, starting from a given value and
	/// following the balance from the next frame on.
	/// </summary>
	public sealed class CurrencyUIItem : MonoBehaviour
	{
		[SerializeField]
		private string m_currencyID = "Grind";
		[SerializeField]
		private TextMeshProUGUI m_textValue = null;
		[SerializeField]
		private Button m_button = null;

		private BankAccount m_account;
		private int m_displayedValue;

		public void Initialise(int startValue)
		{
			m_account = GlobalDirector.Service<BankService>().GetAccount("DefaultPlayerBank");
			SetDisplayedValue(startValue);
		}

		public void SetClickable(bool state)
		{
			m_button.interactable = state;
		}

		private void Update()
		{
			if (m_account != null && m_account.GetBalance(m_currencyID) != m_displayedValue)
			{
				SetDisplayedValue(m_account.GetBalance(m_currencyID));
			}
		}

		private void SetDisplayedValue(int value)
		{
			m_displayedValue = value;
			m_textValue.text = value.ToString();
		}
	}
}
