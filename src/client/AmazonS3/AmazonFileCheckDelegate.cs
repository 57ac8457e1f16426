/// <summary>
/// Answer of AmazonManager.FileExistsOnDevServer.
/// </summary>
public delegate void AmazonFileCheckDelegate(bool exists);
