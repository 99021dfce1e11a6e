// Stand-in for the Adjust SDK (com.adjust.sdk): logs the configuration and each event that would be sent.
using UnityEngine;

namespace com.adjust.sdk
{
	public enum AdjustEnvironment { Production }

	public enum AdjustLogLevel { Info }

	public class AdjustConfig
	{
		readonly string m_AppToken;
		readonly AdjustEnvironment m_Environment;

		public AdjustLogLevel? logLevel { get; set; }

		/// <summary>
		/// allowSuppressLogLevel is ignored in this stub, while the Adjust SDK uses it to allow the
		/// Suppress log level.
		/// </summary>
		public AdjustConfig(string appToken, AdjustEnvironment environment, bool allowSuppressLogLevel)
		{
			m_AppToken = appToken;
			m_Environment = environment;
		}

		public override string ToString() => $"app {m_AppToken}, {m_Environment}, log level {logLevel}";
	}

	public class AdjustEvent
	{
		readonly string m_Token;
		string m_Revenue = "", m_TransactionId = "";

		public AdjustEvent(string eventToken) { m_Token = eventToken; }

		public void setRevenue(double amount, string currency) { m_Revenue = $", revenue {amount} {currency}"; }

		public void setTransactionId(string transactionId) { m_TransactionId = ", transaction " + transactionId; }

		public override string ToString() => m_Token + m_Revenue + m_TransactionId;
	}

	public class Adjust : MonoBehaviour
	{
		public static void start(AdjustConfig adjustConfig) => Debug.Log("Adjust: start (" + adjustConfig + ")");

		public static void trackEvent(AdjustEvent adjustEvent) => Debug.Log("Adjust: event " + adjustEvent);
	}
}
