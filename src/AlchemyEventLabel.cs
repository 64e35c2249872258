/*
 * Shows one text on a label and its shadow label and a date text on a second pair, and forwards a
 * tap to the parent given to Initialize as a CallEventWeb message.
 */
using UnityEngine;

/*
    錬金スクロールラベル
*/
public class AlchemyEventLabel : MonoBehaviour {
    public UILabel  _textLabel;
    public UILabel  _shadowLabel;

    public UILabel  _dateEndTextLabel;
    public UILabel  _dateEndTextshadowLabel;

    // プロパティ
    private GameObject _parent = null;

    public void Initialize(GameObject parent) {
        _parent = parent;
    }

    public void SetText(string text) {
        _textLabel.text         = text;
        _shadowLabel.text       = text;
    }

    public void SetDateText(string text) {
        _dateEndTextLabel.text      = text;
        _dateEndTextshadowLabel.text= text;
    }

    private void OnTapEvent() {
        // _parent is null until Initialize runs, so a tap before then fails here.
        _parent.SendMessage("CallEventWeb");
    }
}
