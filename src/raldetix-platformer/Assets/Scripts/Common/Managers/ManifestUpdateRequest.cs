using REST;

/// <summary>
/// A MANIFEST request: tells the server a game file (the manifest, or the named file) changed.
/// </summary>
public class ManifestUpdateRequest : ServerRequest
{
	public bool Manifest;
	public string Name;

	public ManifestUpdateRequest(Restful.eRequestType type, ServerRequestCallback callback, bool manifest, string name)
		: base(type, callback)
	{
		Manifest = manifest;
		Name = name;
	}
}
