/*
 * Data objects that each describe one popup request: texts, button labels and callbacks, and the
 * PopupKind that PopupCover uses to pick the popup instance. Each constructor sets Kind after its
 * base constructor has run, so the most derived class wins; PCDownloadPopupData passes through
 * OneButton and OneButtonToggle before ending as PCDownload. The popup chosen by Kind casts Data
 * to its own data type, so each kind must be paired with data of the matching class.
 */
using Garroza.Tiptoi.BusinessLayer;
using Garroza.Tiptoi.Common;
using System;
using System.Collections.Generic;

namespace Garroza.Tiptoi.UILayer
{
    public class PopupData
    {
        public string Headline { get; }

        public string Message { get; }

        /// <summary>
        /// Protected setter, so only subclasses pick the kind; base instances stay Default.
        /// </summary>
        public PopupKind Kind { get; protected set; }

        /// <summary>
        /// Empty means the popup is always shown. When set, PopupCover calls the function as the
        /// entry reaches the front and drops the entry if it returns false; it is a public field,
        /// set after construction.
        /// </summary>
        public Optional<Func<bool>> ValidateOnShow;

        public PopupData(string headline, string message)
        {
            Headline = headline;
            Message = message;
            Kind = PopupKind.Default;
            ValidateOnShow = Optional<Func<bool>>.Empty();
        }
    }

    public class PopupButtonData
    {
        public string Text { get; }

        /// <summary>
        /// May be null; pressing the button then only closes the popup.
        /// </summary>
        public Action ClickCallback { get; }

        public PopupButtonData(string text, Action clickCallback = null)
        {
            Text = text;
            ClickCallback = clickCallback;
        }
    }

    public class PopupToggleButtonData
    {
        public string Text { get; }

        /// <summary>
        /// Receives the toggle's new on or off state; the popups reset the toggle to off on each
        /// Show.
        /// </summary>
        public Action<bool> ToggleCallback { get; }

        public PopupToggleButtonData(string text, Action<bool> clickCallback)
        {
            Text = text;
            ToggleCallback = clickCallback;
        }
    }

    public class OneButtonPopupData : PopupData
    {
        public PopupButtonData ButtonData { get; private set; }

        /// <summary>
        /// Maps link id to handler; OneButtonPopup registers these on Show and removes them on
        /// Hide. The constructor replaces a null argument with an empty dictionary.
        /// </summary>
        public Dictionary<string, Action> LinkCallbacks { get; set; }

        public OneButtonPopupData(string headline, string message, PopupButtonData buttonData, Dictionary<string, Action> linkCallbacks = null, bool isError = false)
            : base(headline, message)
        {
            ButtonData = buttonData;
            LinkCallbacks = (linkCallbacks != null) ? linkCallbacks : new Dictionary<string, Action>();
            Kind = PopupKind.OneButton;
        }
    }

    public class OneButtonTogglePopupData : OneButtonPopupData
    {
        public PopupToggleButtonData ToggleButtonData { get; private set; }

        /// <summary>
        /// Passes no link callbacks, so LinkCallbacks starts empty.
        /// </summary>
        public OneButtonTogglePopupData(string headline, string message, PopupButtonData buttonData, PopupToggleButtonData toggleButtonData) : base(headline, message, buttonData)
        {
            ToggleButtonData = toggleButtonData;
            Kind = PopupKind.OneButtonToggle;
        }
    }

    public class ConnectPenPopupData : OneButtonPopupData
    {
        public ConnectPenPopupData(string headline, string message, PopupButtonData buttonData) : base(headline, message, buttonData)
        {
            Kind = PopupKind.ConnectPen;
        }
    }

    public class PCDownloadPopupData : OneButtonTogglePopupData
    {
        public PCDownloadPopupData(string headline, string message, PopupButtonData buttonData, PopupToggleButtonData toggleButtonData) : base(headline, message, buttonData, toggleButtonData)
        {
            Kind = PopupKind.PCDownload;
        }
    }

    public class TwoButtonPopupData : PopupData
    {
        /// <summary>
        /// Button 1 labels and drives the confirm button, and button 2 the deny button.
        /// </summary>
        public PopupButtonData Button1Data { get; private set; }

        public PopupButtonData Button2Data { get; private set; }

        public TwoButtonPopupData(string headline, string message, PopupButtonData button1Data, PopupButtonData button2Data) : base(headline, message)
        {
            Kind = PopupKind.TwoButton;
            Button1Data = button1Data;
            Button2Data = button2Data;
        }
    }

    public class PictureListPopupData : TwoButtonPopupData
    {
        /// <summary>
        /// Shown in order, one per image slot; pictures beyond the slot count only raise the
        /// counter.
        /// </summary>
        public List<Picture> Pictures { get; private set; }

        public PictureListPopupData(string headline, string message, PopupButtonData button1Data, PopupButtonData button2Data, List<Picture> pictures) : base(headline, message, button1Data, button2Data)
        {
            Pictures = pictures;
            Kind = PopupKind.PictureList;
        }
    }

    public class PictureListTogglePopupData : PictureListPopupData
    {
        public PopupToggleButtonData ToggleButtonData { get; private set; }

        public PictureListTogglePopupData(string headline, string message, PopupButtonData button1Data, PopupButtonData button2Data, List<Picture> pictures, PopupToggleButtonData toggleButtonData) : base(headline, message, button1Data, button2Data, pictures)
        {
            ToggleButtonData = toggleButtonData;
            Kind = PopupKind.PictureListToggle;
        }
    }

    public class TwoButtonInputFieldPopupData : TwoButtonPopupData
    {
        /// <summary>
        /// Gates the confirm button: PopupCover's confirm handler runs only when this returns true
        /// for the input field.
        /// </summary>
        public Func<AccountInputField, bool> Validate { get; private set; }

        /// <summary>
        /// Called on every text change, with the input field itself.
        /// </summary>
        public Action<AccountInputField> OnInputFieldTextChanged { get; private set; }

        /// <summary>
        /// Null or empty shows the field without an error.
        /// </summary>
        public string ErrorText { get; private set; }

        public string InputFieldText { get; private set; }

        public TwoButtonInputFieldPopupData(string headline, string message, string inputFieldText, string errorText, PopupButtonData button1Data, PopupButtonData button2Data, Func<AccountInputField, bool> validate, Action<AccountInputField> onTextChanged) : base(headline, message, button1Data, button2Data)
        {
            Validate = validate;
            OnInputFieldTextChanged = onTextChanged;
            ErrorText = errorText;
            InputFieldText = inputFieldText;
            Kind = PopupKind.TwoButtonInputField;
        }
    }

    public class TrackingPopupData : TwoButtonPopupData
    {
        public TrackingPopupData(string headline, string message, PopupButtonData button1Data, PopupButtonData button2Data) : base(headline, message, button1Data, button2Data)
        {
            Kind = PopupKind.Tracking;
        }
    }

    public class ThreeButtonPopupData : PopupData
    {
        /// <summary>
        /// ThreeButtonPopup reads each of the three for its label, and PopupCover reads each for
        /// its click callback.
        /// </summary>
        public PopupButtonData Button1Data { get; private set; }

        public PopupButtonData Button2Data { get; private set; }

        public PopupButtonData Button3Data { get; private set; }

        public ThreeButtonPopupData(string headline, string message, PopupButtonData button1Data, PopupButtonData button2Data, PopupButtonData button3Data) : base(headline, message)
        {
            Button1Data = button1Data;
            Button2Data = button2Data;
            Button3Data = button3Data;
            Kind = PopupKind.ThreeButton;
        }
    }

    public class BusyPopupData : PopupData
    {
        /// <summary>
        /// Only the kind is added; the busy popup shows just the headline and message.
        /// </summary>
        public BusyPopupData(string headline, string message) : base(headline, message)
        {
            Kind = PopupKind.Busy;
        }
    }

    public class ProgressPopupData : PopupData
    {
        /// <summary>
        /// Starts at progress 0; PopupCover.SetProgressPopupProgress updates it while the popup is
        /// shown.
        /// </summary>
        public ProgressPopupData(string headline, string message) : base(headline, message)
        {
            Kind = PopupKind.Progress;
        }
    }
}
