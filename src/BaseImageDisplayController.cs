using UnityEngine;

/// <summary>
/// Shows a count as that many images; its children are the images, in order.
/// </summary>
public class BaseImageDisplayController : MonoBehaviour
{
    public void Display(int count)
    {
        int index = 0;
        foreach (Transform image in transform)
        {
            image.gameObject.SetActive(index++ < count);
        }
    }
}
