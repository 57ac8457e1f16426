/*
 * Turns a ServerCard into editor widgets, each built at the element's stored position with
 * PushToProduction as its callback. Scenery image elements become scenery images, and overlay
 * image and text elements become overlay images and text widgets. Cards of type quote take
 * BuildQuote, which builds the same widgets without applying the anchor_pos layout. Elements of
 * any other type are skipped.
 */
using UnityEngine;

public partial class CardGeneratorManager 
{
    /// <summary>
    /// Scenery elements are built before overlay elements, so overlays are always added after them.
    /// </summary>
    private void BuildWidgets(ServerCard card)
    {
        if(card.type == "quote")
        {
            BuildQuote(card);
            return;
        }

        for(int i = 0; i < card.scenery_elements.Length; ++i)
        {
            var sceneryElement = card.scenery_elements[i];

            switch(sceneryElement.type)
            {
                case "image":
                    var imageWidget = AddSceneryImage();
                    imageWidget.Ctor(sceneryElement.image_url, 
                        new Vector3(sceneryElement.position.x, sceneryElement.position.y, sceneryElement.position.z), PushToProduction);
                    imageWidget.SetLayout(sceneryElement.anchor_pos);
                    break;
            }
        }

        for(int i = 0; i < card.overlay_elements.Length; ++i)
        {
            var overlayElement = card.overlay_elements[i];

            switch(overlayElement.type)
            {
                case "image":
                    var imageWidget = AddOverlayImage();
                    imageWidget.Ctor(overlayElement.image_url, 
                        new Vector3(overlayElement.position.x, overlayElement.position.y, overlayElement.position.z), PushToProduction);
                    imageWidget.SetLayout(overlayElement.anchor_pos);
                    break;
                case "text":
                    var textWidget = AddText();
                    // The text comes from text_data for the current Language, so LanguageChange
                    // must have set it before the card is built.
                    textWidget.Ctor(overlayElement.text_data[Language], 
                        overlayElement.text_font, overlayElement.text_size.x, overlayElement.text_size.y, overlayElement.text_color,
                        new Vector3(overlayElement.position.x, overlayElement.position.y, overlayElement.position.z), PushToProduction);
                    textWidget.SetLayout(overlayElement.anchor_pos);
                    break;
            }
        }
    }

    /// <summary>
    /// Same passes and element types as BuildWidgets, but placement comes only from position and no
    /// SetLayout call is made.
    /// </summary>
    private void BuildQuote(ServerCard card)
    {
        for(int i = 0; i < card.scenery_elements.Length; ++i)
        {
            var sceneryElement = card.scenery_elements[i];

            switch(sceneryElement.type)
            {
                case "image":
                    var imageWidget = AddSceneryImage();
                    imageWidget.Ctor(sceneryElement.image_url, 
                        new Vector3(sceneryElement.position.x, sceneryElement.position.y, sceneryElement.position.z), PushToProduction);
                    break;
            }
        }

        for(int i = 0; i < card.overlay_elements.Length; ++i)
        {
            var overlayElement = card.overlay_elements[i];

            switch(overlayElement.type)
            {
                case "image":
                    var imageWidget = AddOverlayImage();
                    imageWidget.Ctor(overlayElement.image_url, 
                        new Vector3(overlayElement.position.x, overlayElement.position.y, overlayElement.position.z), PushToProduction);
                    break;
                case "text":
                    var textWidget = AddText();
                    textWidget.Ctor(overlayElement.text_data[Language], 
                        overlayElement.text_font, overlayElement.text_size.x, overlayElement.text_size.y, overlayElement.text_color,
                        new Vector3(overlayElement.position.x, overlayElement.position.y, overlayElement.position.z), PushToProduction);
                    break;
            }
        }
    }
}
