/*
 * One row of a product search dropdown. It shows the product name through TiptoiStyleManager, a
 * thumbnail, and a comma-separated category list. A click reports the product Id. SetHeight
 * rescales the row against the image width and font size captured in Wake, so Wake must run before
 * any SetHeight. The searchbar member is also given the owning searchbar in Wake.
 */
using SolbeVan.Fenvitia.Attributo;
using UnityEngine;
using UnityEngine.UI;

namespace Garroza.Tiptoi.UILayer
{
    public class DropdownSearchbarItem : DropdownRectItem
    {
        /// <summary>
        /// Upper bound for the scaled font sizes in SetHeight.
        /// </summary>
        [Inline(true)]
        [SerializeField]
        private float _maxTextSize;

        [InjectedComponent(true)]
        [SerializeField]
        private RectTransform _textsContainer;
        [InjectedComponent(true)]
        [SerializeField]
        private TipToiTextMesh _nameTextMesh;
        [InjectedComponent(true)]
        [SerializeField]
        private TipToiTextMesh _categoryTextMesh;
        [InjectedComponent(true)]
        [SerializeField]
        private Button _button;
        [InjectedComponent(true)]
        [SerializeField]
        private ProductImage _productImage;
        [InjectedComponent(true)]
        [SerializeField]
        private DropdownSearchbarMember _buttonSearchbarMember;
        [InjectedComponent(true)]
        [SerializeField]
        private GameObject _topDivider;
        [InjectedComponent(true)]
        [SerializeField]
        private GameObject _bottomDivider;

        private float _initialImageWidth;
        private float _initialTextSize;
        private OnStringButtonClick _buttonClickCallback;

        public void Wake(OnStringButtonClick buttonClickCallback, DropdownSearchbar dropdownSearchbar)
        {
            this._buttonClickCallback = buttonClickCallback;
            _button.onClick.AddListener(OnButtonClick);
            _buttonSearchbarMember.searchbar = dropdownSearchbar;
            // These starting sizes are captured once. SetHeight always scales from them, so
            // repeated calls do not compound. For example, a width of 80 gives 120 at factor 1.5
            // and returns to 80 at factor 1.
            _initialImageWidth = this._productImage.RectTransform.rect.width;
            _initialTextSize = _nameTextMesh.FontSize;
        }

        public void OnButtonClick()
        {
            _buttonClickCallback((data as DropdownSearchbarItemData).Id);
        }

        protected override void SetAppearanceFromData()
        {
            base.SetAppearanceFromData();

            DropdownSearchbarItemData searchbarData = (data as DropdownSearchbarItemData);
            _nameTextMesh.Text = TiptoiStyleManager.GetProductNameWithoutTiptoi(searchbarData.Name);
            _productImage.Image = searchbarData.ThumbnailPicture;
            string categories = string.Empty;
            // Joins the categories with ", " and no trailing separator. For example, [A, B, C]
            // becomes "A, B, C", a single entry has no comma, and an empty list gives an empty
            // string.
            for (int i = 0; i < searchbarData.Categories.Count; i++)
            {
                categories += searchbarData.Categories[i];
                if(i < searchbarData.Categories.Count - 1)
                {
                    categories += ", ";
                }
            }
            _categoryTextMesh.Text = categories;
        }

        public void SetHeight(float newHeight, float scaleFactor)
        {
            this.RectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, newHeight);

            // The image width is set before the text container, because the container's width
            // below is read from it.
            this._productImage.RectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, _initialImageWidth * scaleFactor);
            // Font size grows with the factor but is capped. For example, an initial size of 20 at
            // factor 2 gives 40, which is clamped to 30 if _maxTextSize is 30.
            this._nameTextMesh.FontSize = Mathf.Min(this._maxTextSize, scaleFactor * this._initialTextSize);
            this._categoryTextMesh.FontSize = Mathf.Min(this._maxTextSize, scaleFactor * this._initialTextSize);
            // The text area takes whatever width the row has left after the resized image.
            this._textsContainer.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, this.RectTransform.rect.width - this._productImage.RectTransform.rect.width);
        }

        public void SetDividersEnabled(bool topDividerEnabled, bool bottomDividerEnabled)
        {
            _topDivider.SetActive(topDividerEnabled);
            _bottomDivider.SetActive(bottomDividerEnabled);
        }
    }
}
