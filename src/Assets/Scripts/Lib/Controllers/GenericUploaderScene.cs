using UnityEngine;

// The uploader's tool scene. Nothing in the game shows "GenericUploaderDialog": the scene shows it over the DEV manifest.
public class GenericUploaderScene : MonoBehaviour
{
    void Start()
    {
        JobQueue.Instance.Initialize();
        DataManager.Instance.InitializeForUnityEditor();
        ManifestManager.Instance.GetHottestAsync(BuildType.DEV, delegate(bool success, ManifestData manifest)
        {
            if (!success)
            {
                Debug.LogError("[Uploader]: No DEV manifest on the server");
                return;
            }
            DialogManager.Instance.Show<GenericUploaderController>("GenericUploaderDialog", delegate(GenericUploaderController uploader)
            {
                uploader.SetData(manifest, null);
            });
        });
    }

    // Downloads hand their results over through the job queue, which the game's GameControl runs in the boot scene.
    void Update()
    {
        JobQueue.Instance.Update();
    }
}
