// Stand-in for Unity's Standard Assets Blur image effect: keeps its size, draws nothing.
using UnityEngine;

public class Blur : MonoBehaviour
{
	public float blurSize;
}
