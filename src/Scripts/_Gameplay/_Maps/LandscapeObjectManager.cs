using UnityEngine;

/// <summary>
/// Set the draw order of the static objects according to their depth.
/// </summary>
[ExecuteInEditMode]
public class LandscapeObjectManager : MonoBehaviour 
{
    public GameObject StaticObjectsContainer;

	// Use this for initialization
	void Start () 
    {
        SetDrawOrders();
	}
	
	// Update is called once per frame
	void Update () 
    {
        // Because of ExecuteInEditMode, this re-sorts every frame in the editor so that moved
        // objects update. In play mode it sorts only once, at Start.
        if (!Application.isPlaying)
        {
            SetDrawOrders();
        }
	}

    private void SetDrawOrders()
    {
        SpriteRenderer[] renderers = StaticObjectsContainer.GetComponentsInChildren<SpriteRenderer>();
        for (int i = 0; i < renderers.Length; i++)
        {
            float z = renderers[i].gameObject.transform.position.z;
            // Nearer (lower z) objects draw on top. For example, z 35 gives order 400, z 10 gives
            // 500, and z 0 gives 540.
            renderers[i].sortingOrder = Mathf.RoundToInt(400 + (35 - z) * 4);
        }
    }
}
