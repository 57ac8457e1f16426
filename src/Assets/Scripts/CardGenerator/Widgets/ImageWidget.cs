/*
 * Drives one image layer of the card from an editor panel, owning the scene ImageObject, an image
 * picker button, a 90-degree rotate button and a color tint control. Image, rotation and color
 * changes are mirrored into an ImageDetails record, which Details exposes and SetValues restores
 * from. Ctor must run first, since Setup reads the image names and the ImageObject it stores.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ImageWidget : BaseWidget
{
    [Header("Image")]
    [SerializeField] Button _btnImage;
    [SerializeField] Button _btnRotate;
    [SerializeField] ColorTintAlphaButton _colorTintAlpha;

    ImageObject _imageObject;
    ImageDetails _details;
    string[] _imageNames;
    string _imagesPath;
    public void Ctor(CardGeneratorManager cardGen, ImageObject image, string[] images, string path, Color[] colors)
    {
        _imageObject = image;
        _imageNames = images;
        _imagesPath = path;

        _colorTintAlpha.SetColors(colors);
        // Starting size and position are read from the RectTransform as it is laid out in the
        // scene.
        _details = new ImageDetails(image.RTransform.sizeDelta, image.RTransform.anchoredPosition);

        Ctor(cardGen);
    }

    public override void Remove()
    {
        GameObject.Destroy(_imageObject.gameObject);
        base.Remove();
    }

    public override void SetColors(Color[] colors)
    {
        _colorTintAlpha.UpdateColorList(colors);
    }

    public override void SetImages(string[] images)
    {
        _imageNames = images;
        // Resets to the first name of the new list, so the list needs at least one entry.
        SetImage(_imageNames[0]);
    }

    public override void Randomize()
    {
        // Integer Random.Range excludes its upper bound, giving an index from 0 to Length - 1,
        // while the tint/alpha value spans 0 to 1.
        int randIdx = UnityEngine.Random.Range(0, _imageNames.Length);
        int colorIdx = UnityEngine.Random.Range(0, _colorTintAlpha.TotalColors);
        float tintAlph = UnityEngine.Random.Range(0f, 1f);

        SetImage(_imageNames[randIdx]);
        _colorTintAlpha.SetColor(colorIdx, tintAlph);
    }

    public override void OnHandleMoveWidgetUp()
    {
        // The panel and the image object each move one sibling step, so the panel order keeps
        // matching the layer drawing order.
        int currIdx = gameObject.transform.GetSiblingIndex();
        currIdx--;
        gameObject.transform.SetSiblingIndex(currIdx);

        currIdx = _imageObject.transform.GetSiblingIndex();
        currIdx--;
        _imageObject.transform.SetSiblingIndex(currIdx);
    }

    public override void OnHandleMoveWidgetDown()
    {
        int currIdx = gameObject.transform.GetSiblingIndex();
        currIdx++;
        gameObject.transform.SetSiblingIndex(currIdx);

        currIdx = _imageObject.transform.GetSiblingIndex();
        currIdx++;
        _imageObject.transform.SetSiblingIndex(currIdx);
    }

    public ImageDetails Details { get { return _details; } }

    public void SetValues(ImageDetails details)
    {
        // Both the record and the live RectTransform are updated, so Details matches what is on
        // screen.
        _details.Size = details.Size;
        _details.AnchoredPosition = details.AnchoredPosition;
        _details.Rotation = details.Rotation;

        _imageObject.RTransform.sizeDelta = details.Size;
        _imageObject.RTransform.anchoredPosition = details.AnchoredPosition;
        _imageObject.RTransform.transform.localRotation = Quaternion.Euler(0, 0, details.Rotation);
        SetImage(details.ImageName);

        _colorTintAlpha.SetColor(details.Color);
    }

    protected override void Setup()
    {
        base.Setup();

        _btnImage.onClick.AddListener(OnClickImageSelect);
        _btnRotate.onClick.AddListener(OnClickMainRotate);

        _colorTintAlpha.Setup(_imageObject.TintImage, ColorChangeCallback);

        SetImage(_imageNames[0]);
    }

    void SetImage(string imageName)
    {
        _details.ImageName = imageName;
        // The record takes the name immediately, while the texture itself is fetched by the
        // GetTexture coroutine.
        StartCoroutine(GetTexture(_imageObject.MainImage, imageName, FindFolderOfImage(imageName)));
    }

    public string FindFolderOfImage(string image)
    {
        string basePath = _imagesPath;
        // Names are joined by plain concatenation, so _imagesPath must end with a separator; if
        // the file is not there, the first seven LifeFocusType values are tried as subfolders and
        // the first hit is appended, otherwise the bare base path is returned.
        if(!System.IO.File.Exists(basePath + image) )
        {
            for (int i = 0; i < 7; i++)
            {
                string folder = ((LifeFocusType)i).ToString();
                if (System.IO.File.Exists(basePath + folder + "/" + image) )
                {
                    basePath += folder + "/";
                    break;
                }
            }
        }
        return basePath;
    }

    void ColorChangeCallback(Color color)
    {
        _details.Color = color;
    }

    void OnHandleImageSelection(string imagename)
    {
        _cardGenerator.CloseSelectionWidget();
        SetImage(imagename);
    }

    void OnClickMainRotate()
    {
        // Wraps only past 360: 270 + 90 stays 360, and the next click gives 450 - 360 = 90.
        float rot = _details.Rotation + 90;
        if(rot > 360)
        {
            rot -= 360;
        }
        _details.Rotation = rot;
        _imageObject.RTransform.transform.localRotation = Quaternion.Euler(0, 0, rot);
    }

    void OnClickImageSelect()
    {
        _cardGenerator.SelectImage( OnHandleImageSelection );
    }
}
