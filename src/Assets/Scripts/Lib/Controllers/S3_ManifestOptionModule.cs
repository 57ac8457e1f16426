using UnityEngine;
using UnityEngine.UI;

// A line of the generic uploader: one data type of the manifest, chosen as the type to upload when pressed.
public class S3_ManifestOptionModule : DialogModule
{
    public Text Label;
    public Image Check;

    private DataType mType;

    public DataType Type { get { return mType; } }

    public void SetModuleData(DataType type)
    {
        mType = type;
        gameObject.name = type.ToString();
        Label.text = type.ToString();
        Deselect();
    }

    public void HandleSelect()
    {
        Check.gameObject.SetActive(true);
        GenericUploaderController uploader = Parent as GenericUploaderController;
        if (uploader != null)
        {
            uploader.SelectDataType(mType);
        }
    }

    public void Deselect()
    {
        Check.gameObject.SetActive(false);
    }
}
