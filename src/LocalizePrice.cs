/*
 * Fills this object's Text with a store price once Purchaser stops reporting "N/A". It checks once
 * a second in real time, so a zero timescale does not stall it.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class LocalizePrice : MonoBehaviour {

    [SerializeField]
    private string productID;
    private void Start()
    {
        StartCoroutine(Localize());
    }

    IEnumerator Localize()
    {
        while (true)
        {
            if (Purchaser.Instance.GetLocalizedPrice(productID) != "N/A")
            {
                Text txt = GetComponent<Text>();
                if (txt != null)
                {
                    txt.text = Purchaser.Instance.GetLocalizedPrice(productID);
                    // Ends the polling; with no Text component attached, polling continues.
                    StopAllCoroutines();
                }
            }

            yield return new WaitForSecondsRealtime(1f);
        }
    }
}
