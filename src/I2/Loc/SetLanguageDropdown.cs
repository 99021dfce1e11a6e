/*
 * On enable, fills a Dropdown with all available languages and selects the current one; any later
 * change of selection sets the current language.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace I2.Loc
{
	[AddComponentMenu("I2/Localization/SetLanguage Dropdown")]
	public class SetLanguageDropdown : MonoBehaviour
	{	
		void OnEnable () 
		{
			var dropdown = GetComponent<Dropdown>();
			if (dropdown==null)
				return;

			var CurrentLanguage = LocalizationManager.CurrentLanguage;
			if (LocalizationManager.Sources.Count==0)
				LocalizationManager.UpdateSources();

			List<string> Languages = LocalizationManager.GetAllLanguages(true);
			dropdown.ClearOptions();
			dropdown.AddOptions(Languages);
			dropdown.value = Languages.IndexOf(CurrentLanguage);
			
			// Removing the handler first stops repeated enables from adding it twice.
			dropdown.onValueChanged.RemoveListener(OnValueChanged);
			dropdown.onValueChanged.AddListener(OnValueChanged);
		}

		void OnValueChanged(int index)
		{
			var dropdown = GetComponent<Dropdown>();

			// A negative index is reset to the first option before its text is read.
			if (index<0)
			{
				index = 0;
				dropdown.value = index;
			}
			LocalizationManager.CurrentLanguage = dropdown.options[index].text;
		}
	}
}
