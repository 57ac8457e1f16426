/*
 * Hides its own GameObject, without destroying it, when End is called.
 */
using UnityEngine;

public class MatchAnimationHandler : MonoBehaviour 
{
    void Start ()
    {

    }

    void Update()
    {
    }

    public void End()
    {
        this.gameObject.SetActive(false);
    }
}
