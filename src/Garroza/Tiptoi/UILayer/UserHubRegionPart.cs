/*
 * A labelled user hub element whose preferred width is the text's preferred width plus the icon's
 * padded size; for example, text 80 and icon 24 give 104. Callers run UpdateTextMeshGeometry
 * before reading it so the width matches the current text.
 */
namespace Garroza.Tiptoi.UILayer
{
    using SolbeVan.Fenvitia.Attributo;
    using UnityEngine;

    public class UserHubRegionPart : UIElement
    {
        public string Text
        {
            get => _textMesh.Text;
            set => _textMesh.Text = value;
        }

        public float PrefferedWidth => _textMesh.PreferredWidth + _iconPaddedSize;

        [InjectedComponent(true)]
        [SerializeField]
        private TipToiTextMesh _textMesh;

        [Tooltip("The size in pixels of the visual icon (not the image component) + distance of said icon to the textfield.")]
        [Inline(true)]
        [SerializeField]
        private float _iconPaddedSize;

        public void UpdateTextMeshGeometry()
        {
            _textMesh.ForceMeshUpdate();
        }
    }
}
