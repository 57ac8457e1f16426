/*
 * Flashes the group's mesh tint on damage. Each Show method tweens a value from 1 to 0, and the
 * matching update callback blends the material color back to white: bluish (0.5, 0.5, 1) at the
 * start of adjacent damage, reddish (1, 0.25, 0.25) at the start of boost damage.
 */
using UnityEngine;

using static Globals;

public class GroupShape : MonoBehaviour
{
    public MeshRenderer Renderer;

    void Start()
    {
        Renderer = gameObject.GetComponent<MeshRenderer>();

    }

    void Update()
    {
        
    }

    public void ShowAdjacentDamage()
    {
        iTween.ValueTo(gameObject, iTween.Hash("from", 1, "to", 0, "time", 0.3f, "onupdate", "AdjacentDamageUpdate"));
    }

    public void ShowBoostDamage()
    {
        iTween.ValueTo(gameObject, iTween.Hash("from", 1, "to", 0, "time", 0.35f, "onupdate", "BoostDamageUpdate", "delay", 0.25f));
    }

    public void AdjacentDamageUpdate(float f)
    {
        Renderer.material.color = new Color(1 - f * 0.5f, 1 - f * 0.5f, 1);
    }

    public void BoostDamageUpdate(float f)
    {
        Renderer.material.color = new Color(1, 1 - f * 0.75f, 1 - f * 0.75f);
    }
}
