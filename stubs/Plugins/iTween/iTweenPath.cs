// Stands in for iTween's iTweenPath component (with the studio's instance GetPath()): a named list of nodes, registered by name while enabled.
using System.Collections.Generic;
using UnityEngine;

public class iTweenPath : MonoBehaviour
{
	static readonly Dictionary<string, iTweenPath> sPaths = new Dictionary<string, iTweenPath>();

	public string pathName = "";
	public Color pathColor = Color.cyan;
	public List<Vector3> nodes = new List<Vector3>() { Vector3.zero, Vector3.zero };

	void OnEnable()
	{
		if (!string.IsNullOrEmpty(pathName))
			sPaths[pathName.ToLowerInvariant()] = this;
	}

	void OnDisable()
	{
		iTweenPath registered;
		if (!string.IsNullOrEmpty(pathName) && sPaths.TryGetValue(pathName.ToLowerInvariant(), out registered) && registered == this)
			sPaths.Remove(pathName.ToLowerInvariant());
	}

	public Vector3[] GetPath()
	{
		return nodes.ToArray();
	}

	// The nodes of the enabled path with this name (any case), or null when there is none.
	public static Vector3[] GetPath(string requestedName)
	{
		iTweenPath path;
		if (requestedName != null && sPaths.TryGetValue(requestedName.ToLowerInvariant(), out path))
			return path.GetPath();
		Debug.Log("No path with that name (" + requestedName + ") exists! Are you sure you wrote it correctly?");
		return null;
	}
}
