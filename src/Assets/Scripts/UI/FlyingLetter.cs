/*
 * A letter flying toward its LetterTile. When the move completes, it plays a hit cue, sends
 * LetterCollected with the tile, hides the letter and stops comet particle emission. It destroys
 * itself 1.5 seconds later, which leaves the particles time to fade.
 */
using System.Collections.Generic;
using UnityEngine;

public class FlyingLetter : MonoBehaviour
{
    public GameObject Letter;

    public LetterTile Tile { get; set; }

    public List<ParticleSystem> CometParts;

    void Start()
    {

    }

    void Update()
    {
    }

    public void MoveComplete()
    {
        Logger.Log("Letter " + Tile.Letter + " Arrived!");


        AudioManager.Instance.PlayCue("Audio/Cues/SolveLetterHit");
        Signal.Send(SigType.LetterCollected, Tile);
        WrapUpAnimations();
        Wait.For(1.5f, () =>
        {
            Destroy(this.gameObject);
        });
    }

    void WrapUpAnimations()
    {
        this.Letter.SetActive(false);

        for (int i = 0; i < CometParts.Count; i++)
        {
            var em = CometParts[i].emission;
            em.enabled = false;
        }
    }

}
