/*
 * Holds shared style data: a serializable two-color gradient, an empty marker component, static
 * HTML color strings with font colors parsed from them, and a helper that cuts a product name down
 * to the part after a brand separator.
 */
using UnityEngine;
using SolbeVan.Fenvitia.Attributo;

namespace Garroza.Tiptoi.UILayer
{
    /// <summary>
    /// Both colors are set by the constructor or the serializer and are read-only afterwards.
    /// </summary>
    [System.Serializable]
    public class ColorGradient
    {
        [Inline(true)]
        [SerializeField]
        private Color _fromColor;

        [Inline(true)]
        [SerializeField]
        private Color _toColor;

        public ColorGradient(Color fromColor, Color toColor)
        {
            _fromColor = fromColor;
            _toColor = toColor;
        }

        public Color fromColor
        {
            get { return _fromColor; }
        }

        public Color toColor
        {
            get { return _toColor;  }
        }
    }

    public class TiptoiStyledInteractable : MonoBehaviour
    {}

    public static class TiptoiStyleManager
    {
        /// <summary>
        /// Writable static color strings. The FontColor properties parse them on each read, so a
        /// change here shows up on the next read.
        /// </summary>
        public static string COLOR_PRIMARY_WHITE = "#ffffffff";
        public static string COLOR_PRIMARY_BLUE = "#1c57a0ff";
        public static string COLOR_PRIMARY_ORANGE = "#dc971fff";
        public static string COLOR_PRIMARY_GREY = "#929292ff";
        public static string COLOR_PRIMARY_DARK_GREY = "#565656ff";
        public static string COLOR_SECONDARY_GREEN = "#c1cd2bff";
        public static string COLOR_SECONDARY_RED = "#c7482bff";
        public static string COLOR_SECONDARY_PURPLE = "#9e3166ff";
        public static string COLOR_SECONDARY_BLUE = "#0088cfff";
        /// <summary>
        /// Copied when the class initializes, so later changes to COLOR_PRIMARY_DARK_GREY do not
        /// reach it.
        /// </summary>
        public static string FONT_COLOR_LINK = COLOR_PRIMARY_DARK_GREY;

        public static Color FontColorWhite
        {
            get
            {
                Color color;
                UnityEngine.ColorUtility.TryParseHtmlString(COLOR_PRIMARY_WHITE, out color);
                return color;
            }
        }

        public static Color FontColorGrey
        {
            get
            {
                Color color;
                UnityEngine.ColorUtility.TryParseHtmlString(COLOR_PRIMARY_GREY, out color);
                return color;
            }
        }

        public static Color FontColorDarkGrey
        {
            get
            {
                Color color;
                UnityEngine.ColorUtility.TryParseHtmlString(COLOR_PRIMARY_DARK_GREY, out color);
                return color;
            }
        }

        public static Color FontColorRed
        {
            get
            {
                Color color;
                UnityEngine.ColorUtility.TryParseHtmlString(COLOR_SECONDARY_RED, out color);
                return color;
            }
        }

        private static readonly string[] PRODUCT_NAME_SEPERATOR = new string[] {"iptoi® "};
        /// <summary>
        /// Returns the segment after the first separator: "Abc tiptoi® Zoo" splits into "Abc t" and
        /// "Zoo", giving "Zoo". Without a separator the whole name is returned; with two, only the
        /// text between them. A null name throws.
        /// </summary>
        public static string GetProductNameWithoutTiptoi(string productName)
        {
            string[] splittedString = productName.Split(PRODUCT_NAME_SEPERATOR, System.StringSplitOptions.None);
            return splittedString[splittedString.Length > 1 ? 1 : 0];
        }
    }
}
