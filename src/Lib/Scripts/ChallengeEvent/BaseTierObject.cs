/*
 * Base for a tier view. Setup stores a TierLayout and calls Refresh, which tints the two main
 * images with the layout's left and right colors. Refresh then runs CreatePrize and CreateEvents,
 * in that order; both are empty here, for subclasses to fill.
 */
using UnityEngine;
using UnityEngine.UI;

namespace ChallengeEvent
{
    public class BaseTierObject : MonoBehaviour
    {
        [Header("Images")]
        [SerializeField]
        protected Image _mainLeftImage;
        [SerializeField]
        protected Image _mainRightImage;

        [Header("Conent")]
        [SerializeField]
        protected RectTransform _content;
        [SerializeField]
        protected ContentSizeFitter _mainContentSizeFitter;

        protected TierLayout _layout;

        /// <summary>
        /// Any call to Refresh, including a subclass's, needs Setup to have run first, since
        /// Refresh reads _layout.
        /// </summary>
        public void Setup(TierLayout layout)
        {
            _layout = layout;

            Refresh();
        }

        protected virtual void Refresh()
        {
            _mainLeftImage.color = _layout.LeftColor;
            _mainRightImage.color = _layout.RightColor;

            CreatePrize();
            CreateEvents();
        }

        protected virtual void CreatePrize()
        {
        }

        protected virtual void CreateEvents()
        {
        }
    }
}
