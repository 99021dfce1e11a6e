/*
 * An asset listing screen prefabs. GetByType returns the first prefab whose BasePopupView reports
 * the requested type, skipping prefabs without that component, or null when none matches. GetAll
 * copies the list into a new array.
 */
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu]
public class UIScreensList : ScriptableObject
{
	[SerializeField]
	List<GameObject> m_AvaliableScreens;

	public GameObject GetByType(ScreenType type)
	{
		return m_AvaliableScreens.Find(x =>
		{
			var popup = x.GetComponent<BasePopupView>();

			if (popup != null)
			{
				return popup.Type.Equals(type);
			}
			return false;
		});
	}

	public GameObject[] GetAll()
	{
		return m_AvaliableScreens.ToArray();
	}
}
