/*
 * Wraps the TextMeshProUGUI on the same GameObject, fetching it once on first use, and exposes its
 * text, font size, color and measurements. Setting Text turns on rich text and extra padding and
 * resets the font to the localized asset for LanguageKind.none. It also replaces the two bullet
 * characters with an inline sprite tag. OverrideFont can then switch to another language's font.
 * GetLinkInfoOnMousePosition hit-tests links under the mouse using the MainUI camera.
 */
using System;
using Garroza.Tiptoi.Common;
using SolbeVan.Fenvitia.Attributo;
using SolbeVan.Fenvitia.Utilito.Utils;
using SolbeVan.Fenvitia.Utilito.ExtensionMethods;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Garroza.Tiptoi.UILayer
{
    /// <summary>
    /// RequireComponent makes Unity add a TextMeshProUGUI with this component, so the lazy lookup
    /// finds one.
    /// </summary>
    [RequireComponent(typeof(TextMeshProUGUI))]
    public class TipToiTextMesh : UIElement
    {
        private TextMeshProUGUI _textMeshPro;

        public void ForceMeshUpdate()
        {
            TextMeshPro.ForceMeshUpdate();
        }


        public void OverrideFont(LanguageKind languageKind)
        {
            // The Text setter resets the font, so an override has to be applied again after each
            // text assignment.
            TextMeshPro.font = Localizer.GetLocalizedFontAsset(languageKind);
        }

        public Optional<TMP_LinkInfo> GetLinkInfoOnMousePosition()
        {
            // TMP returns -1 when no link lies under the mouse. This needs MainUI.Instance, which
            // exists only after the main UI has woken.
            int linkId = TMP_TextUtilities.FindIntersectingLink(TextMeshPro, Input.mousePosition, MainUI.Instance.CameraInstance);
            if(linkId == -1)
            {
                return Optional<TMP_LinkInfo>.Empty();
            }
            // A non-negative id indexes the link table of the last generated text.
            return Optional<TMP_LinkInfo>.Of(TextMeshPro.textInfo.linkInfo[linkId]);
        }

        private const string BAD_BULLET_POINT_1 = "·";
        private const string BAD_BULLET_POINT_2 = "•";
        /// <summary>
        /// This tag draws sprite 3 of the TTMTextSprites sprite asset, and tint=1 colors the sprite
        /// with the text color.
        /// </summary>
        private const string GOOD_BULLET_POINT  = "<sprite=\"TTMTextSprites\" index=3 tint=1>";

        private TextMeshProUGUI TextMeshPro
        {
            get
            {
                // The component is looked up once and cached; Unity's null check also triggers a
                // new lookup if the cached component has been destroyed.
                if(_textMeshPro == null)
                {
                    _textMeshPro = gameObject.GetComponent<TextMeshProUGUI>();
                }
                return _textMeshPro;
            }
        }

        public string Text
        {
            get
            {
                return TextMeshPro.text;
            }

            set
            {
                // Rich text must be on for the sprite tag to render instead of showing as literal
                // text.
                if(TextMeshPro.richText == false)
                {
                    TextMeshPro.richText = true;
                }
                TextMeshPro.extraPadding  = true;

                // The default-language font is applied on every assignment, which undoes any
                // earlier OverrideFont.
                TextMeshPro.font = Localizer.GetLocalizedFontAsset(LanguageKind.none);
                if (value != null)
                {
                    // For example, "· Apples" becomes "<sprite="TTMTextSprites" index=3 tint=1>
                    // Apples", and "•" is replaced the same way.
                    string replacedString = value.Replace(BAD_BULLET_POINT_1, GOOD_BULLET_POINT);
                    replacedString = replacedString.Replace(BAD_BULLET_POINT_2, GOOD_BULLET_POINT);
                    TextMeshPro.text = replacedString;
                }
                else
                {
                    // Null is stored as an empty string.
                    TextMeshPro.text = "";
                }
            }
        }

        public float FontSize
        {
            get
            {
                return TextMeshPro.fontSize;
            }

            set
            {
                TextMeshPro.fontSize = value;
            }
        }

        public float PreferredWidth
        {
            get
            {
                return TextMeshPro.preferredWidth;
            }
        }

        public float PreferredHeight
        {
            get
            {
                return TextMeshPro.preferredHeight;
            }
        }

        public Vector4 Margin
        {
            get
            {
                return TextMeshPro.margin;
            }
        }

        public Color Color
        {
            get
            {
                return TextMeshPro.color;
            }

            set
            {
                TextMeshPro.color = value;
            }
        }

        public Vector2 RendererValues
        {
            get
            {
                // This is the width and height of the text as rendered, which can differ from the
                // preferred size.
                return TextMeshPro.GetRenderedValues();
            }
        }
    }
}
