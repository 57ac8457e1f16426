/*
 * Once enabled, polls the attached particle system every half second and, when neither it nor its
 * children have live particles, deactivates or destroys the object depending on OnlyDeactivate.
 */
using UnityEngine;
using System.Collections;

[RequireComponent(typeof(ParticleSystem))]
public class CFX_AutoDestructShuriken : MonoBehaviour
{
  public bool OnlyDeactivate;

  private void OnEnable()
  {
    StartCoroutine("CheckIfAlive");
  }

  private IEnumerator CheckIfAlive()
  {
    ParticleSystem ps = this.GetComponent<ParticleSystem>();

    while( ps != null )
    {
      yield return new WaitForSeconds(0.5f);
      if( !ps.IsAlive(true) )
      {
        if (OnlyDeactivate)
        {
          this.gameObject.SetActive(false);
        }
        else
        {
          GameObject.Destroy(this.gameObject);
        }
        // Breaking ends polling; re-enabling the object starts a fresh check through OnEnable.
        break;
      }
    }
  }
}
