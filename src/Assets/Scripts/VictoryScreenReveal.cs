using UnityEngine;

public class VictoryReveal : MonoBehaviour 
{
	public SpriteRenderer Image;
	public bool Active;
	public float Opacity;
	
	public VictoryReveal()
	{
		
	}
	
	// Use this for initialization
	void Start () 
	{
		// Starts fully transparent until Active is set.
		Image.color = new Color(1f,1f,1f,0f);
	}
	void OnDestroy()
	{
		
	}
	// Update is called once per frame
	void Update () 
	{
		// Animation code for the win screen cooming out.
		if(Active)
		{
			// Gains half opacity per second, so going from 0 to full takes 2 seconds. Opacity is
			// never reset, so reactivating continues from its current value.
			Opacity += Time.deltaTime * .5f;
			if(Opacity >= 1)
			{
				Image.color = new Color(1f,1f,1f,1f);
				Active = false;
			}
			Image.color = new Color(1f,1f,1f,Opacity);
		}
	}
	
	public void HandleWinCondition()
	{
	}
}
