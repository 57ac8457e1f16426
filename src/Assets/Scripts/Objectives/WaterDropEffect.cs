using UnityEngine;

/// <summary>
/// The water drop taken from a water tile: bursts out, then splashes (on its flower, or on the board) and goes away.
/// </summary>
public class WaterDropEffect : MonoBehaviour
{
    public ParticleSystem BurstParticles;
    public ParticleSystem SplashParticles;
    public GameObject Drop;

    public void Burst()
    {
        if (Drop != null)
        {
            Drop.SetActive(true);
        }
        if (BurstParticles != null)
        {
            BurstParticles.Play();
        }
    }

    public void Splash()
    {
        if (Drop != null)
        {
            Drop.SetActive(false);
        }
        if (SplashParticles != null)
        {
            SplashParticles.Play();
        }
        Wait.For(1.0f, () =>
        {
            if (this != null && gameObject != null)
            {
                Destroy(gameObject);
            }
        });
    }
}
