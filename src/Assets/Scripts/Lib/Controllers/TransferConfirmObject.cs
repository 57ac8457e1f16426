// One manifest push the uploader proposes: the build it goes to, the new manifests and the ones they replace.
public class TransferConfirmObject
{
    public BuildType Type;
    public DataFile Proposal;
    public DataFile Old;

    public TransferConfirmObject(BuildType type, ManifestsData proposal, ManifestsData old)
    {
        Type = type;
        Proposal = proposal;
        Old = old;
    }
}
