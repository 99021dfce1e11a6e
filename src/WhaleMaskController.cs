/*
 * Exposes a flag whose setter shows or hides the serialized tk2d mask object; the mask is hidden
 * when Start runs.
 */
using UnityEngine;

public class WhaleMaskController : MonoBehaviour
{
    [ SerializeField ] private tk2dUIMask mask;
    private bool isMaskActive;

    public bool IsMaskActive
    {
        get
        {
            return isMaskActive;
        }

        set
        {
            isMaskActive = value;
            mask.gameObject.SetActive( isMaskActive );
        }
    }

    // Use this for initialization
    private void Start()
    {
        IsMaskActive = false;
    }
}
