/*
 * Holds one map section's level buttons and gives each a level id from the section's offset.
 */
using UnityEngine;
using System.Collections.Generic;

public class MapBlock : MonoBehaviour
{
	public int                      blockIndex;
	
	public int                      levelIdOffet;
	public List<LevelButtonUI>      levelButtons;
	
	public Color                    upUIColor;
	public Color                    downUIColor;
	
	public Color                    bgInGameBeginColor;
	public Color[]                  bgColorScheme;
	
	private RectTransform           myRectTr;
	
	private float                   timeC = 0f;
	
	private void Start () 
    {
		myRectTr = GetComponent<RectTransform>();
		
		// init level buttons
		for(int i = 0; i < levelButtons.Count; i++)
        {
			// Ids are consecutive from the offset: with an offset of 20, buttons get 20, 21, 22 in
			// list order.
			levelButtons[i].Init(i + levelIdOffet);
		}
	}
	
	private void Update () 
    {
    }
	
	public RectTransform GetRectTransform()
    {
		// Fetched again on each call, so this works even before Start has run.
		myRectTr = GetComponent<RectTransform>();
		return myRectTr;
	}
	
	public void InitLevelButtons()
    {
	}
	
	public override string ToString ()
	{
		// Adds the GameObject's name so log output shows which block it is.
		return name + " " + base.ToString();
	}
}
