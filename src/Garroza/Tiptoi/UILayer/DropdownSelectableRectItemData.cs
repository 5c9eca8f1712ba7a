/*
 * Immutable pair of a state id and a label. The state id identifies the item in selection and
 * click callbacks, and the label is the text shown.
 */
namespace Garroza.Tiptoi.UILayer
{
    public class DropdownSelectableRectItemData : DropdownRectItemData
    {
        public DropdownSelectableRectItemData(string cStateId, string cLabelText)
        {
            StateId = cStateId;
            LabelText = cLabelText;
        }

        public string StateId { get; }
        public string LabelText { get; }
    }
}
