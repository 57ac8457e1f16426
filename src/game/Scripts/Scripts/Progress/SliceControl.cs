using UnityEngine;

/// <summary>
/// One slice of the progress wheel: the pivot it swings on, the transform it spins with, and its place-in-pie animation and effect.
/// </summary>
public class SliceControl : MonoBehaviour
{
    public Transform Pivot;
    public Transform RotationControl;
    public Animator PlaceAnimator;
    public GameObject PlaceEffect;

    public void SetActive(bool active)
    {
        gameObject.SetActive(active);
    }
}
