/*
 * Every load picks one PNG at random from a folder under the persistent data path, shows it in the
 * RawImage and remembers its path for ImagePath and ImageName.
 */
using System.IO;
using UnityEngine;
using UnityEngine.UI;

// The card's background or logo: a random picture from its folder, or from the folder of a LifeFocus theme.
public class CardThemeImage : MonoBehaviour
{
    [SerializeField] RawImage _image;
    [SerializeField] string _folder = "Backgrounds";

    string _lastImage;
    string _currentImage;

    public string ImagePath { get { return _currentImage; } }
    public string ImageName { get { return string.IsNullOrEmpty(_currentImage) ? string.Empty : Path.GetFileName(_currentImage); } }

    /// <summary>
    /// With the default "Backgrounds" folder this ends in "/CardGenerator/Backgrounds/", and theme
    /// loads add the theme name as a sub folder.
    /// </summary>
    string BasePath { get { return Application.persistentDataPath + "/CardGenerator/" + _folder + "/"; } }

    public void Randomize()
    {
        LoadRandom(BasePath, SearchOption.AllDirectories);
        // Only this method sets the remembered image, so ReloadLastImage returns to the last
        // randomized pick rather than to a later theme load.
        _lastImage = _currentImage;
    }

    public void ReloadLastImage()
    {
        if (!string.IsNullOrEmpty(_lastImage))
        {
            Load(_lastImage);
        }
    }

    public void LoadBackground(LifeFocusType theme)
    {
        LoadRandom(BasePath + theme + "/", SearchOption.TopDirectoryOnly);
    }

    public void LoadLogo(LifeFocusType theme)
    {
        LoadRandom(BasePath + theme + "/", SearchOption.TopDirectoryOnly);
    }

    void LoadRandom(string folder, SearchOption option)
    {
        if (!Directory.Exists(folder))
        {
            Debug.LogWarning("[CardGen]: No images in " + folder);
            return;
        }
        // Only .png files are listed; theme loads search just the top folder, while Randomize also
        // searches every sub folder.
        string[] files = Directory.GetFiles(folder, "*.png", option);
        if (files.Length > 0)
        {
            Load(files[Random.Range(0, files.Length)]);
        }
    }

    void Load(string path)
    {
        _currentImage = path;
        // The 2x2 size is a placeholder, because LoadImage resizes the texture to the decoded PNG.
        Texture2D texture = new Texture2D(2, 2);
        texture.LoadImage(File.ReadAllBytes(path));
        _image.texture = texture;
    }
}
