/*
 * Gives the Image on the same GameObject its own material built from a gradient shader, then lets
 * callers set the top and bottom gradient colors and the fill amount. Wake must run before either
 * property is set, since both setters use fields that Wake assigns.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Garroza.Tiptoi.UILayer
{

    public class GradientImage : MonoBehaviour
    {

        private const string SHADER_NAME = "Tiptoi/UserInterface/UI/GradientSpriteShape";
        private const string SHADER_COLOR_TOP_PROPERTY = "_TopColor";
        private const string SHADER_COLOR_BOTTOM_PROPERTY = "_BottomColor";

        Image _image;
        Material _material;

        #region Properties
        public ColorGradient ColorGradient
        {
            set
            {
                _material.SetColor(SHADER_COLOR_TOP_PROPERTY, value.fromColor);
                _material.SetColor(SHADER_COLOR_BOTTOM_PROPERTY, value.toColor);
            }
        }

        public float Fill
        {
            set
            {
                _image.fillAmount = value;
            }
        }
        #endregion

        public void Wake()
        {
            _image = gameObject.GetComponent<Image>();
            // A new Material per instance, so color changes made here stay on this image.
            _material = new Material(Shader.Find(SHADER_NAME));
            _image.material = _material;
        }
    }
}
