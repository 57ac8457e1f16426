using UnityEngine;

public class CollectWildFlowerEffect : MonoBehaviour
{	
  void Start ( ) 
  {
	}
	// Update is called once per frame
  void Update ( ) 
  {
	}

  public void Terminate()
  {
    // Destroying the parent also destroys this object. The effect must sit under a parent.
    Destroy( gameObject.transform.parent.gameObject );
  }
}
