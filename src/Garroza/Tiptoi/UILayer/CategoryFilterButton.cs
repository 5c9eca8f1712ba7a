/*
 * A toggle button that also holds a category string and shows a text label. Wake(category, text)
 * runs the base wiring again, stores the category and writes the label into the text mesh.
 */
using UnityEngine.EventSystems;
using UnityEngine;

namespace Garroza.Tiptoi.UILayer
{
    using SolbeVan.Fenvitia.Attributo;
    using UnityEngine;

    public class CategoryFilterButton : ToggleButton
    {
        [InjectedComponent(true)]
        [SerializeField]
        private TipToiTextMesh _nameTextMesh;

        private string _category;

        public void Wake(string category, string text)
        {
            base.Wake();
            _category = category;
            _nameTextMesh.Text = text;
        }

        public string Category
        {
            get { return _category; }
        }

        public TipToiTextMesh TextMesh { get { return _nameTextMesh; } }
        public string Text { get { return _nameTextMesh.Text; } }
    }
}
