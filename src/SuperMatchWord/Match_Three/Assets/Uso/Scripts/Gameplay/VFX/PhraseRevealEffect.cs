/*
 * Plays a flash with streaks over fireworks. Once the Flash particle system is no longer alive,
 * Update hides the flash and streaks, and FireWorksOnly makes that switch happen once.
 */
using UnityEngine;

public class PhraseRevealEffect : MonoBehaviour
{

    public ParticleSystem Flash;
    public GameObject Streaks;
    public ParticleSystem Fireworks;

    private bool FireWorksOnly = false;


    void Start()
    {

    }

    void Update()
    {

        if (FireWorksOnly == false) {
            if (Flash.IsAlive() == false) {
                Flash.gameObject.SetActive(false);
                Streaks.SetActive(false);
                FireWorksOnly = true;
            }
        }
    }

    public void Activate()
    {

        PhraseData data = Game.Instance.CurrentLevel.Quote.Data;
        // Phrase lines are split on '^'; for example, three segments set the flash shape's y scale
        // to 1.5.
        string[] sentences = data.Phrase.Split(new char[] { '^' });
        int lines = sentences.Length;
        ParticleSystem.ShapeModule shape1 = Flash.shape;
       
        shape1.scale = new Vector3(0.0f, 0.5f * lines,0.0f);
    }
}
