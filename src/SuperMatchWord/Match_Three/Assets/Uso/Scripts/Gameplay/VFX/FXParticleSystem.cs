/*
 * Starts or stops every particle system in the Particles array together, and passes boolean
 * parameters to an Animator, doing nothing when no Animator is assigned.
 */
using UnityEngine;

public class FXParticleSystem : MonoBehaviour
{
    public ParticleSystem[] Particles;
    public Animator Animation;

    private void Awake()
    {

    }

    public void Emitter(bool i_run)
    {
        if (i_run) {
            for (int i =0; i < Particles.Length;i++) {
                Particles[i].Play();
            }
        }
        else {
            for (int i = 0; i < Particles.Length; i++) {
                Particles[i].Stop();
            }
        }
    }

    public void SetAnimationBool(string i_id,bool i_value)
    {
        if (Animation == null) {
            return;
        }

        Animation.SetBool(i_id, i_value);
    }
}
