using System.Collections.Generic;
using CoreFramework;
using TabTale.Plugins.PSDK;

namespace Goth
{
	/// <summary>
	/// Sends the game's analytics events through the PSDK. Parameters logged with LogParameter are
	/// kept and go with the next event or transaction, then are cleared.
	/// </summary>
	public sealed class AnalyticsService : Service
	{
		private const string k_eventTransaction = "transaction";

		private Dictionary<string, object> m_parameters = new Dictionary<string, object>();

		public void LogParameter(string name, object value)
		{
			m_parameters[name] = value;
		}

		public void LogEvent(string eventName, Dictionary<string, object> parameters = null, bool timed = false)
		{
			Send(eventName, TakeParameters(parameters), timed);
		}

		/// <summary>
		/// A transaction: what was bought or used (orderInfo) and what it cost or gave (customData,
		/// receipt), with the kept parameters.
		/// </summary>
		public void LogTransaction(string transactionContext, Dictionary<string, object> orderInfo, Dictionary<string, object> customData, Dictionary<string, object> receipt, string transactionType)
		{
			Dictionary<string, object> eventParams = TakeParameters(orderInfo);
			Merge(eventParams, customData);
			Merge(eventParams, receipt);
			eventParams["transactionContext"] = transactionContext;
			eventParams["transactionType"] = transactionType;
			Send(k_eventTransaction, eventParams, false);
		}

		private Dictionary<string, object> TakeParameters(Dictionary<string, object> parameters)
		{
			Dictionary<string, object> eventParams = m_parameters;
			m_parameters = new Dictionary<string, object>();
			Merge(eventParams, parameters);
			return eventParams;
		}

		private static void Merge(Dictionary<string, object> target, Dictionary<string, object> source)
		{
			if (source != null)
			{
				foreach (KeyValuePair<string, object> parameter in source)
				{
					target[parameter.Key] = parameter.Value;
				}
			}
		}

		private static void Send(string eventName, Dictionary<string, object> eventParams, bool timed)
		{
			PSDKMgr.Instance.GetAnalytics().LogEvent(eventName, eventParams, timed);
		}
	}
}
