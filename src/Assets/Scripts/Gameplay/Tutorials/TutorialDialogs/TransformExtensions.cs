using System.Collections.Generic;
using UnityEngine;

public static class TransformExtensions
{
	// Finds a descendant of any depth by name, nearest levels first.
	public static Transform FindDeepChild(this Transform parent, string name)
	{
		Queue<Transform> queue = new Queue<Transform>();
		queue.Enqueue(parent);
		while(queue.Count > 0)
		{
			Transform current = queue.Dequeue();
			if(current != parent && current.name == name)
			{
				return current;
			}
			for(int i = 0; i < current.childCount; i++)
			{
				queue.Enqueue(current.GetChild(i));
			}
		}
		return null;
	}
}
