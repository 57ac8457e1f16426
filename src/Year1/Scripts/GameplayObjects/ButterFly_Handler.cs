/*
 * Destroys its object 33.3 seconds after the first Update, since Update starts another wait timer
 * each frame.
 */
using System.Collections;
using UnityEngine;

public class ButterFly_Handler : MonoBehaviour
{
	private IEnumerator KillOnAnimationEnd()
	{
		yield return new WaitForSeconds (33.3f);

		Destroy (this.gameObject);
	}

	void Update()
	{
		StartCoroutine (KillOnAnimationEnd ());
	}

}
