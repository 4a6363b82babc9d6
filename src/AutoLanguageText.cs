/*
 * On start, sets the attached UI Text, or failing that the TextMesh, to textCN when the system
 * language is any Chinese variant, and to textEN otherwise.
 */
using UnityEngine;
using UnityEngine.UI;

public class AutoLanguageText : MonoBehaviour {
    public string textCN;
    public string textEN;

    void Start() {
        bool isChinese = false;
        if (Application.systemLanguage == SystemLanguage.Chinese ||
            Application.systemLanguage == SystemLanguage.ChineseSimplified ||
            Application.systemLanguage == SystemLanguage.ChineseTraditional) {
            isChinese = true;
        }

        // A UI Text takes precedence: the return below leaves any TextMesh on the same object
        // unchanged.
        Text txt = GetComponent<Text>();
        if (txt != null) {
            if (isChinese) {
                txt.text = textCN;
            }
            else {
                txt.text = textEN;
            }
            return;
        }

        TextMesh tm = GetComponent<TextMesh>();
        // With neither component present, nothing is set.
        if (tm != null) {
            if (isChinese) {
                tm.text = textCN;
            }
            else {
                tm.text = textEN;
            }
        }
    }
}
