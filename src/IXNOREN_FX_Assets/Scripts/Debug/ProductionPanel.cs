/*
 * Validation stops at the first failure and leaves a message in the status text. Otherwise every
 * file directly in the card folder is pushed to the card's quote folder on the production bucket.
 */
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.UI;

// Checks that a card is complete and pushes its saved files from the card folder to the production server.
public class ProductionPanel : MonoBehaviour
{
    [SerializeField] CardGeneratorManager _cardGenerator;
    [SerializeField] Text _status;

    public void CheckWidgets(List<BaseWidget> widgets)
    {
        gameObject.SetActive(true);

        for (int i = 0; i < widgets.Count; ++i)
        {
            ImageWidget image = widgets[i] as ImageWidget;
            // Only image layers are checked, so other widget types always pass.
            if (image != null && string.IsNullOrEmpty(image.Details.ImageName))
            {
                _status.text = "Card not pushed: an image layer has no image";
                return;
            }
        }

        string cardPath = _cardGenerator.CardPath;
        if (string.IsNullOrEmpty(cardPath) || !Directory.Exists(cardPath))
        {
            _status.text = "Card not pushed: save the card first";
            return;
        }

        string[] files = Directory.GetFiles(cardPath);
        _status.text = "Pushing " + files.Length + " files of " + _cardGenerator.QuoteID;
        for (int i = 0; i < files.Length; ++i)
        {
            // This is declared inside the loop, so each callback reports its own file name.
            string file = Path.GetFileName(files[i]);
            // Each result is added to the status text as a new line when its callback runs.
            S3Util.PushFile(files[i], YearConfig.Quotes2018Path + _cardGenerator.QuoteID + "/" + file,
                (bool result, string response) => { _status.text += "\n" + file + (result ? " pushed" : " failed: " + response); }, true);
        }
    }
}
