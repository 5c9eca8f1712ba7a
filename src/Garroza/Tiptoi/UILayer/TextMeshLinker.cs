/*
 * Makes parts of a TipToiTextMesh text clickable. Static helpers wrap a string in TextMeshPro link
 * tags, optionally underlined, colored and followed by an icon sprite, while instances map each
 * link id to an action. On a pointer click, the link under the mouse is looked up and its action
 * run if one is registered. Link ids in the text and registered ids must match exactly.
 */
using System;
using System.Collections.Generic;
using Garroza.Tiptoi.Common;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Garroza.Tiptoi.UILayer
{
    /// <summary>
    /// RequireComponent makes Unity add the TipToiTextMesh this object reads in Start.
    /// </summary>
    [RequireComponent(typeof(TipToiTextMesh))]
	public class TextMeshLinker : MonoBehaviour, IPointerClickHandler, IPointerEnterHandler, IPointerExitHandler
    {
        private const string LINK_TEXT_ICON_ASSET_NAME = "TTMTextSprites";
        private const string LINK_TEXT_ICON_SPRITE_INDEX = "2";
        private const string LINK_TEXT_ICON_FORMAT = "<sprite=\"{0}\" index={1} tint=1>";

        /// <summary>
        /// One action per link id; a second AddCallback for the same id is ignored with a warning
        /// and the first action is kept.
        /// </summary>
        private Dictionary<string, Action> _callbacksByLink = new Dictionary<string, Action>();
        private TipToiTextMesh _tiptoiTextMesh;

        #region Unity life-cycle methods
        private void Start()
        {
            _tiptoiTextMesh = GetComponent<TipToiTextMesh>();
        }
        #endregion

        #region public methods
        public void AddCallback(string linkId, Action action)
        {
            if (_callbacksByLink.ContainsKey(linkId))
            {
                Debug.LogWarning("Already contains key=" + linkId);
                return;
            }
            _callbacksByLink.Add(linkId, action);
        }

        public void AddCallbacks(Dictionary<string, Action> callbacks)
        {
            foreach (var callback in callbacks)
            {
                AddCallback(callback.Key, callback.Value);
            }
        }

        public void RemoveCallback(string linkId)
        {
            // Removing an id that is not registered changes nothing.
            _callbacksByLink.Remove(linkId);
        }

        public void RemoveCallbacks(List<string> linkIds)
        {
            foreach (var linkId in linkIds)
            {
                RemoveCallback(linkId);
            }
        }

        public void RemoveCallbacks()
        {
            _callbacksByLink.Clear();
        }
        #endregion

        #region private methods
        #region ClickListener interface methods
        public void OnPointerClick(PointerEventData eventData)
        {
            // Hit-testing uses the text mesh's lookup at the mouse position rather than the
            // event's own position.
            Optional<TMP_LinkInfo> linkInfo = _tiptoiTextMesh.GetLinkInfoOnMousePosition();
            if (linkInfo.IsPresent)
            {
                string linkId = linkInfo.Get().GetLinkID();
                // Links without a registered action are ignored.
                if (_callbacksByLink.ContainsKey(linkId))
                {
                    _callbacksByLink[linkId]();
                }
            }
        }
        public void OnPointerEnter(PointerEventData eventData)
        {
        }

        public void OnPointerExit(PointerEventData eventData)
        {
        }

        #endregion
        #endregion
        #region Static methods
        /// <summary>
        /// For example ToLinkText("Help", "help") yields a color tag around
        /// &lt;u&gt;&lt;link="help"&gt;Help&lt;/link&gt;&lt;/u&gt; followed by the icon sprite: the
        /// link wraps only the text, so the icon is not part of the clickable link.
        /// </summary>
        public static string ToLinkText(string text, string linkId, bool applyHyperLinkStyle = true)
        {
            string result = text;
            LinkText(ref result, linkId);

            if (applyHyperLinkStyle)
            {
                ApplyDefaultLinkStyle(ref result);
            }

            return result;
        }

        private static void LinkText(ref string text, string linkId)
        {
            text = "<link=\"" + linkId + "\">" + text + "</link>";
        }

        /// <summary>
        /// Order matters: the icon is appended after the underline closes, so it is not underlined,
        /// but it sits inside the color tag.
        /// </summary>
        public static void ApplyDefaultLinkStyle(ref string text)
        {
            UnderlineText(ref text);
            text += GetLinkTextSprite();
            ColorizeText(ref text);
        }

        private static void UnderlineText(ref string text)
        {
            text = "<u>" + text + "</u>";
        }

        private static void ColorizeText(ref string text)
        {
            text = "<color=" + TiptoiStyleManager.FONT_COLOR_LINK + ">" + text + "</color>";
        }

        /// <summary>
        /// With tint=1, TextMeshPro draws the icon in the surrounding text color, which after
        /// ApplyDefaultLinkStyle is the link color.
        /// </summary>
        public static string GetLinkTextSprite()
        {
            return string.Format(LINK_TEXT_ICON_FORMAT, LINK_TEXT_ICON_ASSET_NAME, LINK_TEXT_ICON_SPRITE_INDEX);
        }
        #endregion
    }

}
