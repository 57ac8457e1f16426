using System.Collections.Generic;
using REST;

/// <summary>
/// One request AccountManager sends through Restful, with the callbacks waiting on its result.
/// </summary>
public class ServerRequest
{
	public Restful.eRequestType Type;
	public int ProcessAttempts;
	public bool TestNetworkInBackground;
	public List<ServerRequestCallback> Callbacks = new List<ServerRequestCallback>();

	public ServerRequest()
	{
	}

	public ServerRequest(Restful.eRequestType type, ServerRequestCallback callback)
	{
		Type = type;
		if (callback != null)
		{
			Callbacks.Add(callback);
		}
	}

	public ServerRequest(Restful.eRequestType type, List<ServerRequestCallback> callbacks)
	{
		Type = type;
		if (callbacks != null)
		{
			Callbacks.AddRange(callbacks);
		}
	}

	/// <summary>
	/// A request of the same type came in while this one waits: its callbacks get this one's result.
	/// </summary>
	public void AddCallbacks(ServerRequest other)
	{
		if (other == null || other == this) { return; }

		Callbacks.AddRange(other.Callbacks);
		other.Callbacks.Clear();
	}

	/// <summary>
	/// Runs each callback once.
	/// </summary>
	public void RunCallbacks(bool success)
	{
		List<ServerRequestCallback> callbacks = new List<ServerRequestCallback>(Callbacks);
		Callbacks.Clear();

		for (int i = 0; i < callbacks.Count; i++)
		{
			if (callbacks[i] != null)
			{
				callbacks[i](success);
			}
		}
	}

	public override string ToString()
	{
		return "[" + Type + " Request - Attempts: " + ProcessAttempts + " - Callbacks: " + Callbacks.Count + "]";
	}
}
