/*
 * Looks up the translation for a localization term by its key.
 */
using UnityEngine;
using I2.Loc;
public class Loc 
{
	public static string Get(string msg)
	{
        string message = LocalizationManager.GetTermTranslation(msg);

        if (string.IsNullOrEmpty(message))
        {
            // The error is only logged; the null or empty value is still returned to the caller.
            Debug.LogError("Term " + msg + " is empty or don't exist");
        }

        return message;
	}
}
