// Stand-in for the DevToDev analytics SDK: logs each event that would be sent, with its parameters.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace DevToDev
{
	public class CustomEventParams
	{
		readonly Dictionary<string, string> m_Params = new Dictionary<string, string>();

		public void AddParam(string key, string value) { m_Params[key] = value; }

		public override string ToString() => string.Join(", ", m_Params.Select(p => p.Key + "=" + p.Value));
	}

	public class LocationEventParams
	{
		readonly List<string> m_Params = new List<string>();

		public void SetSource(string source) => m_Params.Add("source=" + source);
		public void SetDifficulty(int difficulty) => m_Params.Add("difficulty=" + difficulty);
		public void SetSuccessfulCompletion(bool isSuccess) => m_Params.Add("success=" + isSuccess);
		public void SetEarned(Dictionary<string, int> earned) => m_Params.Add("earned={" + Join(earned) + "}");
		public void SetSpent(Dictionary<string, int> spent) => m_Params.Add("spent={" + Join(spent) + "}");

		static string Join(Dictionary<string, int> d) => string.Join(", ", d.Select(p => p.Key + "=" + p.Value));

		public override string ToString() => string.Join(", ", m_Params);
	}

	public static class Analytics
	{
		public static string ApplicationVersion { get; set; }
		public static string UserId { get; set; }

		/// <summary>
		/// Every call here only writes this one log line and nothing is sent or kept, whereas the
		/// DevToDev SDK sends these events to its servers.
		/// </summary>
		static void Send(string what) => Debug.Log($"DevToDev (user '{UserId}', app {ApplicationVersion}): {what}");

		public static void StartSession() => Send("session start");
		public static void EndSession() => Send("session end");
		public static void Tutorial(int step) => Send("tutorial " + step);
		public static void CustomEvent(string eventName, CustomEventParams eventParams) => Send($"event {eventName} ({eventParams})");
		public static void StartProgressionEvent(string locationName, LocationEventParams eventParams) => Send($"progression start {locationName} ({eventParams})");
		public static void EndProgressionEvent(string locationName, LocationEventParams eventParams) => Send($"progression end {locationName} ({eventParams})");

		public static void InAppPurchase(string purchaseId, string purchaseType, int purchaseAmount, int purchasePrice, string purchaseCurrency) =>
			Send($"in-app purchase {purchaseId} ({purchaseType}) x{purchaseAmount} for {purchasePrice} {purchaseCurrency}");

		public static void RealPayment(string paymentId, float inAppPrice, string inAppName, string inAppCurrencyISOCode) =>
			Send($"real payment {paymentId}: {inAppName} for {inAppPrice} {inAppCurrencyISOCode}");
	}
}
