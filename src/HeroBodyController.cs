/*
 * Moves this object endlessly around a diamond-shaped local path, starting in Start.
 */
using DG.Tweening;
using UnityEngine;

public class HeroBodyController : MonoBehaviour
{
    public float duration = 1f;

    /// <summary>
    /// Goes up to (200,0) along the upper side and back along the lower side, ending at the origin
    /// so each lap restarts smoothly.
    /// </summary>
    static readonly Vector3[] movement = new Vector3[] {
        new Vector3(0, 0),
        new Vector3(50, 50),
        new Vector3(100, 100),
        new Vector3(150, 50),
        new Vector3(200, 0),
        new Vector3(150, -50),
        new Vector3(100, -100),
        new Vector3(50, -50),
        new Vector3(0, 0)
    };

    // Start is called before the first frame update
    void Start()
    {
        DoMovement();
    }

    void DoMovement() {
        // -1 loops forever; duration is one full lap.
        transform.DOLocalPath(movement, duration, PathType.Linear, PathMode.Full3D).SetLoops(-1);
    }
}
