using UnityEngine;

/// <summary>
/// The snow falling behind the solve HUD.
/// </summary>
public class SnowFlakesController : MonoBehaviour
{
    public ParticleSystem Snow;

    public void Setup()
    {
        gameObject.SetActive(true);
        if (Snow != null)
        {
            Snow.Play();
        }
    }
}
