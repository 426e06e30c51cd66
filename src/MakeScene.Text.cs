/*
 * Runs the text-editing mode of the page editor. Focusing a speech field swaps the toolbar for a
 * style panel, loads that slot's stored bold, italic, size and color into the controls, and
 * applies them to the field's Text. The done button restores the layout and writes the text and
 * style back to the page. Text and style reads and writes are routed through the shared string
 * nowSelectCharacterString, one of character_a, character_b, character_c, player or full, together
 * with getNowPageClassFunction. Each bold or italic toggle goes through changeFontStyleFunction
 * into saveTextStyleFunction, so it is stored at once. Tab switching re-syncs the character
 * dropdowns with the page, and the menu button opens a panel whose frame and share buttons depend
 * on the phase and page counts.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System.Linq;
using I2.Loc;
using System;
using UnityEngine.SceneManagement;
using SVGImporter;

public partial class MakeScene : MonoBehaviour
{
    /// <summary>
    /// Called when an InputField gains focus. It expects nowSelectCharacterString to already name
    /// the slot being edited, because that string, not the field passed in, decides which panel is
    /// shown and which page setting is loaded.
    /// </summary>
    public void focusTextFieldFunction(InputField tf)
    {
        // Stored first because changeFontStyleFunction, reached later in this method, styles the
        // Text child of this field.
        nowSelectInputField = tf;
        
        //レイアウトを変関する
        textInfoPanelGameObject.SetActive(true);
        // Hides navigation and tabs while editing; doneTextButtonCallback turns each of these back
        // on in the same set.
        characterTabPanelImage.SetActive(false);
        characterTabPanelGameObject.SetActive(false);
        doneTextButtonGameObject.SetActive(true);
        prevPageButtonGameObject.SetActive(false);
        nextPageButtonGameObject.SetActive(false);
        menuButtonGameObject.SetActive(false);

        // Raises the player field by an amount that shrinks as the xPanel anchor rises, e.g.
        // anchorMin.y 0 gives y 116 and 0.1 gives 116 - 32 = 84; doneTextButtonCallback puts it
        // back at -50.
        playerTextPanelGameObject.transform.Find("InputField").localPosition = new Vector3(0, 116f - 320 * xPanelGameObject.GetComponent<RectTransform>().anchorMin.y, 0);
        fullTextPanelGameObject.transform.Find("InputField").localPosition = new Vector3(0, 79f, 0);
        characterTextPanelGameObject.transform.localPosition = new Vector3(0, 70f, 0);

        characterTextPanelGameObject.SetActive(false);
        playerTextPanelGameObject.SetActive(false);
        fullTextPanelGameObject.SetActive(false);
        // Only the three character slots contain "character"; player and full have no character
        // info panel to hide.
        if (nowSelectCharacterString.IndexOf("character") > -1)
        {
            characterInfoPanelImage.SetActive(false);
            characterInfoPanelGameObject.SetActive(false);
        }

        // All three speaker sub-panels are hidden so that the switch below can show just the
        // matching one.
        characterTextPanelGameObject.transform.Find("character_a").gameObject.SetActive(false);
        characterTextPanelGameObject.transform.Find("character_b").gameObject.SetActive(false);
        characterTextPanelGameObject.transform.Find("character_c").gameObject.SetActive(false);

        //アクティブになったInputFieldをもとに
            //Dropdownをセット
            //文字の装飾情報をInit
        Singleton.PageClass page = getNowPageClassFunction();
        // The fresh object only survives when the id matches no case; every case replaces it with
        // the page's stored setting, which may be null.
        Singleton.TextClass textClass = new Singleton.TextClass();
        switch (nowSelectCharacterString)
        {
            case "character_a":
                textClass = page.character_a_text_setting;
                characterTextPanelGameObject.SetActive(true);
                characterTextPanelGameObject.transform.Find("character_a").gameObject.SetActive(true);
                break;
            case "character_b":
                textClass = page.character_b_text_setting;
                characterTextPanelGameObject.SetActive(true);
                characterTextPanelGameObject.transform.Find("character_b").gameObject.SetActive(true);
                break;
            case "character_c":
                textClass = page.character_c_text_setting;
                characterTextPanelGameObject.SetActive(true);
                characterTextPanelGameObject.transform.Find("character_c").gameObject.SetActive(true);
                break;
            case "player":
                textClass = page.player_text_setting;
                playerTextPanelGameObject.SetActive(true);
                break;
            case "full":
                textClass = page.full_text_setting;
                fullTextPanelGameObject.SetActive(true);
                break;
        }
        // A page that has never been saved for this slot has no text setting, so defaults stand
        // in. The null check must come after the switch, because an id outside the five cases
        // leaves the fresh TextClass made at the top in place.
        if (textClass == null)
        {
            textClass = new Singleton.TextClass();
            textClass.bold = false;
            textClass.italic = false;
            textClass.size = defaultFontSizeInt;
            textClass.color = defaultFontColorString;
        }
        Debug.Log(textClass.bold + "" + boldBool);
        // Toggles only when the stored flag and the current flag differ. Going through the button
        // callback also recolors the button, plays the click sound, and re-applies and saves the
        // style.
        if ((textClass.bold && !boldBool) || (!textClass.bold && boldBool)) boldButtonCallback();
        if ((textClass.italic && !italicBool) || (!textClass.italic && italicBool)) italicButtonCallback();

        // Index 0 of the size dropdown stands for the default size; e.g. a stored size equal to
        // defaultFontSizeInt keeps sizeValue at 0.
        int sizeValue = 0;
        // The default size and 0 both map to dropdown entry 0. IndexOf returns -1 for a size not in
        // sizeDropdownKeyList, and that -1 goes straight into the dropdown value.
        if (textClass.size != defaultFontSizeInt && textClass.size != 0) sizeValue = sizeDropdownKeyList.IndexOf(textClass.size.ToString());
        // Setting Dropdown.value in Unity UI fires its onValueChanged listener when the value
        // actually changes, so any handler attached to these dropdowns runs here.
        textInfoPanelGameObject.transform.Find("sizeDropdown").GetComponent<Dropdown>().value = sizeValue;
        int colorValue = 0;
        // Mirrors the size rule: the default color or an empty string selects entry 0, any other
        // color is looked up in colorDropdownKeyList.
        if (textClass.color != defaultFontColorString && textClass.color != string.Empty) colorValue = colorDropdownKeyList.IndexOf(textClass.color);
        textInfoPanelGameObject.transform.Find("colorDropdown").GetComponent<Dropdown>().value = colorValue;

        // Applies the current flags, fontSizeInt and fontColorString to the focused field and
        // saves them to the page.
        changeFontStyleFunction();
        textFocusFunction();

        // Only speech-bubble slots get the bubble graphic switched into its editing state;
        // endEditTextFieldFunction switches it back with false.
        if (nowSelectCharacterString == "character_a" || nowSelectCharacterString == "character_b" || nowSelectCharacterString == "character_c")
        {
            initFukidashiGraphicFunction(tf.transform.parent.gameObject, true);
        }
    }

    /// <summary>
    /// Counterpart of the bubble call in focusTextFieldFunction. It uses the current slot id, so it
    /// does nothing for player or full.
    /// </summary>
    public void endEditTextFieldFunction(InputField tf)
    {
        if (nowSelectCharacterString == "character_a" || nowSelectCharacterString == "character_b" || nowSelectCharacterString == "character_c")
        {
            initFukidashiGraphicFunction(tf.transform.parent.gameObject, false);
        }
    }

    /// <summary>
    /// Limits a bubble's text to what fits: an edit whose laid-out height exceeds 40 is undone by
    /// restoring the last accepted text. oldFukidashiTextString is one field shared by every field
    /// wired to this callback.
    /// </summary>
    public void onValueChangedTextFieldCallback(InputField tf)
    {
        Debug.Log(tf.preferredHeight);
        if(tf.preferredHeight > 40)
        {
            // Assigning text here changes the field again; the second pass measures the restored
            // text and normally just stores it.
            tf.text = oldFukidashiTextString;
        }
        else
        {
            oldFukidashiTextString = tf.text;
        }
    }

    void textFocusFunction()
    {
        // Waits one frame before moving the carets; the lambda passed in is never invoked by
        // DelayMethod.
        StartCoroutine(DelayMethod(1, () => { }));
        // Runs right away, without waiting for the delayed caret move.
        banCopyPasteFunction();
    }

    /// <summary>
    /// Coroutine that yields once per requested frame, e.g. 1 means it resumes on the next frame.
    /// After that it puts the caret at the end of all five text fields, not only the focused one.
    /// </summary>
    private IEnumerator DelayMethod(int delayFrameCount, Action action)
    {
        for (var i = 0; i < delayFrameCount; i++)
        {
            yield return null;
        }

        // MoveTextEnd(false) places the caret at the end without extending a selection.
        text0InputField.MoveTextEnd(false);
        text1InputField.MoveTextEnd(false);
        text2InputField.MoveTextEnd(false);
        textPlayerInputField.MoveTextEnd(false);
        textFullInputField.MoveTextEnd(false);
    }

    /// <summary>
    /// Resets a Text to normal style and the default size and color.
    /// </summary>
    void defaultFontStyleFunction(Text t)
    {
        t.fontStyle = FontStyle.Normal;
        t.fontSize = defaultFontSizeInt;
        Color color;
        // When defaultFontColorString does not parse as an HTML color, a grey with all three
        // channels at 0.466666 is used instead.
        if (ColorUtility.TryParseHtmlString(defaultFontColorString, out color))
        {
            t.color = color;
        }
        else
        {
            t.color = new Color(0.466666f, 0.466666f, 0.466666f);
        }
    }

    /// <summary>
    /// Turns the two flags into one of the four FontStyle values and applies size and color to the
    /// focused field's Text. Since it ends by saving, every style change made through it is written
    /// to the page immediately.
    /// </summary>
    void changeFontStyleFunction()
    {
        Text t = nowSelectInputField.transform.Find("Text").GetComponent<Text>();
        if(boldBool && italicBool)
        {
            t.fontStyle = FontStyle.BoldAndItalic;
        }
        else if (boldBool && !italicBool)
        {
            t.fontStyle = FontStyle.Bold;
        }
        else if (!boldBool && italicBool)
        {
            t.fontStyle = FontStyle.Italic;
        }
        else
        {
            t.fontStyle = FontStyle.Normal;
        }
        // fontSizeInt and fontColorString are read as they are now; nothing in this method updates
        // them from the dropdowns.
        t.fontSize = fontSizeInt;
        Color color;
        // Same fallback grey as defaultFontStyleFunction when the color string does not parse.
        if (ColorUtility.TryParseHtmlString(fontColorString, out color))
        {
            t.color = color;
        }
        else
        {
            t.color = new Color(0.466666f, 0.466666f, 0.466666f);
        }

        saveTextStyleFunction();
    }

    /// <summary>
    /// Clears both flags and puts the two buttons back in their off colors, with white background
    /// and grey label. It does not restyle or save the field itself.
    /// </summary>
    void resetFontStyleFunction()
    {
        italicBool = boldBool = false;
        textInfoPanelGameObject.transform.Find("italicButton").GetComponent<Image>().color = new Color(1f, 1f, 1f);
        textInfoPanelGameObject.transform.Find("boldButton").GetComponent<Image>().color = new Color(1f, 1f, 1f);
        textInfoPanelGameObject.transform.Find("italicButton").Find("Text").GetComponent<Text>().color = new Color(0.466666f, 0.466666f, 0.466666f);
        textInfoPanelGameObject.transform.Find("boldButton").Find("Text").GetComponent<Text>().color = new Color(0.466666f, 0.466666f, 0.466666f);

        // Both dropdowns go back to entry 0, the default size and color.
        textInfoPanelGameObject.transform.Find("sizeDropdown").GetComponent<Dropdown>().value = 0;
        textInfoPanelGameObject.transform.Find("colorDropdown").GetComponent<Dropdown>().value = 0;
    }

    /// <summary>
    /// Flips the italic flag and swaps the button between its on colors (orange background, white
    /// label) and off colors (white background, grey label). It then re-applies and saves the
    /// style.
    /// </summary>
    public void italicButtonCallback()
    {
        SingletonMonoBehaviour<AudioManager>.Instance.PlaySE("click_1", false, false);
        if (italicBool)
        {
            italicBool = false;
            textInfoPanelGameObject.transform.Find("italicButton").GetComponent<Image>().color = new Color(1f, 1f, 1f);
            textInfoPanelGameObject.transform.Find("italicButton").Find("Text").GetComponent<Text>().color = new Color(0.466666f, 0.466666f, 0.466666f);
        }
        else
        {
            italicBool = true;
            textInfoPanelGameObject.transform.Find("italicButton").GetComponent<Image>().color = new Color(1f, 0.509803f, 0.1803922f);
            textInfoPanelGameObject.transform.Find("italicButton").Find("Text").GetComponent<Text>().color = new Color(1f, 1f, 1f);
        }
        changeFontStyleFunction();
    }

    /// <summary>
    /// Same toggle pattern as italicButtonCallback, applied to the bold flag and button.
    /// </summary>
    public void boldButtonCallback()
    {
        SingletonMonoBehaviour<AudioManager>.Instance.PlaySE("click_1", false, false);
        if (boldBool)
        {
            boldBool = false;
            textInfoPanelGameObject.transform.Find("boldButton").GetComponent<Image>().color = new Color(1f, 1f, 1f);
            textInfoPanelGameObject.transform.Find("boldButton").Find("Text").GetComponent<Text>().color = new Color(0.466666f, 0.466666f, 0.466666f);
        }
        else
        {
            boldBool = true;
            textInfoPanelGameObject.transform.Find("boldButton").GetComponent<Image>().color = new Color(1f, 0.509803f, 0.1803922f);
            textInfoPanelGameObject.transform.Find("boldButton").Find("Text").GetComponent<Text>().color = new Color(1f, 1f, 1f);
        }
        changeFontStyleFunction();

    }
    /// <summary>
    /// Leaves text-editing mode by undoing the layout changes of focusTextFieldFunction, then
    /// stores the text and style.
    /// </summary>
    public void doneTextButtonCallback()
    {
        SingletonMonoBehaviour<AudioManager>.Instance.PlaySE("click_1", false, false);
        //メニュー画面に戻る
            //inputFieldを閉じる
            //タブを戻す

        textInfoPanelGameObject.SetActive(false);
        characterTabPanelImage.SetActive(true);
        characterTabPanelGameObject.SetActive(true);
        doneTextButtonGameObject.SetActive(false);
        prevPageButtonGameObject.SetActive(true);
        nextPageButtonGameObject.SetActive(true);
        menuButtonGameObject.SetActive(true);
        // Resting positions of the edit areas; the player and full fields no longer depend on the
        // xPanel anchor here.
        playerTextPanelGameObject.transform.Find("InputField").localPosition = new Vector3(0, -50, 0);
        fullTextPanelGameObject.transform.Find("InputField").localPosition = new Vector3(0, 0, 0);
        characterTextPanelGameObject.transform.localPosition = new Vector3(0, 38f, 0);

        // Shows the character info panel again only when a character slot was being edited,
        // matching the hide in focusTextFieldFunction.
        if (nowSelectCharacterString.IndexOf("character") > -1)
        {
            characterInfoPanelImage.SetActive(true);
            characterInfoPanelGameObject.SetActive(true);
        }

        // The save has to run before the slot's interactable state is refreshed, so the stored
        // text matches what the field shows.
        saveTextStyleFunction();
        inputFieldInteractableFunction(nowSelectCharacterString);
    }

    /// <summary>
    /// Builds a new TextClass from the current flags, size and color and writes it into the current
    /// page slot. It also copies the slot's text: text0 goes to character_a, text1 to character_b,
    /// text2 to character_c, plus the player and full fields.
    /// </summary>
    void saveTextStyleFunction()
    {
        Singleton.PageClass page = getNowPageClassFunction();
        // The local close is never set to false, so the style setting is always replaced along
        // with the text.
        bool close = true;

        Singleton.TextClass textClass = new Singleton.TextClass();
        textClass.bold   = boldBool  ;
        textClass.italic = italicBool;
        textClass.size   = fontSizeInt ;
        textClass.color  = fontColorString;

        // An id outside the five cases writes nothing to the page.
        switch (nowSelectCharacterString)
        {
            case "character_a":
                if (close)
                {
                    page.character_a_text_setting = textClass;
                }
                page.character_a_text = text0InputField.text;
                break;
            case "character_b":
                if (close)
                {
                    page.character_b_text_setting = textClass;
                }
                page.character_b_text = text1InputField.text;
                break;
            case "character_c":
                if (close)
                {
                    page.character_c_text_setting = textClass;
                }
                page.character_c_text = text2InputField.text;
                break;
            case "player":
                if (close)
                {
                    page.player_text_setting = textClass;
                }
                page.player_text = textPlayerInputField.text;
                break;
            case "full":
                if (close)
                {
                    page.full_text_setting = textClass;
                }
                page.full_text = textFullInputField.text;
                break;
        }
        Debug.Log(JsonUtility.ToJson(storyClass));
    }

    /// <summary>
    /// Switches the edited slot to id. It recolors and locks tab controls, re-syncs the character
    /// dropdowns with the current page, and shows the panel for the chosen slot.
    /// </summary>
    public void changeCharacterTabFunction(string id)
    {
        SingletonMonoBehaviour<AudioManager>.Instance.PlaySE("click_1", false, false);

        //Panelのactiveやボタンの有効無効を
        nowSelectCharacterString = id;
        // Every slot panel is hidden first; the branch at the end shows only the one for id.
        characterInfoPanelImage.SetActive(false);
        characterInfoPanelGameObject.SetActive(false);
        fullTextPanelGameObject.SetActive(false);
        playerTextPanelGameObject.SetActive(false);
        foreach (Transform t in characterTabPanelGameObject.transform)
        {
            // Tab children named with character_ are dropdowns marked by background color: yellow
            // for the selected one, white for the rest. Every other child is a button that is
            // disabled only when it is the selected tab, so the active tab cannot be pressed
            // again.
            if (t.name.IndexOf("character_") > -1)
            {
                //Activeの切り替え
                if (t.name == id)
                {
                    t.GetComponent<Image>().color = new Color(1f, 0.9803921f, 0.2627451f);
                }
                else
                {
                    t.GetComponent<Image>().color = new Color(1f, 1f, 1f);
                }
            }
            else
            {
                //切り替え可能かどうかの切り替え
                if (t.name == id)
                {
                    t.GetComponent<Button>().interactable = false;
                }
                else
                {
                    t.GetComponent<Button>().interactable = true;
                }
            }
        }
        // The character dropdowns that are not selected are also reset from the page, so none of
        // them keeps a value left over from another page.
        string[] characterPanelNameList = { "character_a", "character_b", "character_c" };

        for (int i = 0; i < 3; i++)
        {
            if(characterPanelNameList[i] != nowSelectCharacterString)
            {
                switch (characterPanelNameList[i])
                {
                    case "character_a":
                        // A slot with no setting shows entry 0. Otherwise the stored character is
                        // looked up in characterDropdownKeyList, and a name missing from the list
                        // gives IndexOf -1.
                        if (getNowPageClassFunction().character_a_setting == null)
                        {
                            characterTabPanelGameObject.transform.Find("character_a").GetComponent<Dropdown>().value = 0;
                        }
                        else
                        {
                            characterTabPanelGameObject.transform.Find("character_a").GetComponent<Dropdown>().value = characterDropdownKeyList.IndexOf(getNowPageClassFunction().character_a_setting.character);
                        }
                        break;
                    case "character_b":
                        if (getNowPageClassFunction().character_b_setting == null)
                        {
                            characterTabPanelGameObject.transform.Find("character_b").GetComponent<Dropdown>().value = 0;
                        }
                        else
                        {
                            characterTabPanelGameObject.transform.Find("character_b").GetComponent<Dropdown>().value = characterDropdownKeyList.IndexOf(getNowPageClassFunction().character_b_setting.character);
                        }
                        break;
                    case "character_c":
                        if (getNowPageClassFunction().character_c_setting == null)
                        {
                            characterTabPanelGameObject.transform.Find("character_c").GetComponent<Dropdown>().value = 0;
                        }
                        else
                        {
                            characterTabPanelGameObject.transform.Find("character_c").GetComponent<Dropdown>().value = characterDropdownKeyList.IndexOf(getNowPageClassFunction().character_c_setting.character);
                        }
                        break;
                }
            }
        }

        //実行
        if (id == "player")
        {
            playerTextPanelGameObject.SetActive(true);
            // Moves the player panel up as the xPanel anchor rises, e.g. anchorMin.y 0.1 gives -46
            // + 32 = -14.
            playerTextPanelGameObject.transform.localPosition = new Vector3(0, -46 + 320 * xPanelGameObject.GetComponent<RectTransform>().anchorMin.y, 0);
            // The menu button drops by half that shift, e.g. anchorMin.y 0.1 gives 120 - 16 = 104.
            // The character branch uses base 88 instead of 120.
            menuButtonGameObject.transform.localPosition = new Vector3(menuButtonGameObject.transform.localPosition.x, 120 - 320 * xPanelGameObject.GetComponent<RectTransform>().anchorMin.y / 2, 0);
            // The window panel's x is taken from the menu panel's own local x, not from the window
            // panel's.
            menuButtonPanelGameObject.transform.Find("windowPanel").localPosition = new Vector3(menuButtonPanelGameObject.transform.localPosition.x, 0, 0);
        }
        else if (id == "full")
        {
            fullTextPanelGameObject.SetActive(true);
            menuButtonGameObject.transform.localPosition = new Vector3(menuButtonGameObject.transform.localPosition.x, 120 - 320 * xPanelGameObject.GetComponent<RectTransform>().anchorMin.y / 2, 0);
            menuButtonPanelGameObject.transform.Find("windowPanel").localPosition = new Vector3(menuButtonPanelGameObject.transform.localPosition.x, 0, 0);
            // Full-page text has its background refreshed whenever this tab is opened.
            changeFullTextBackgroundFunction();
        }
        else
        {
            characterInfoPanelImage.SetActive(true);
            characterInfoPanelGameObject.SetActive(true);
            menuButtonGameObject.transform.localPosition = new Vector3(menuButtonGameObject.transform.localPosition.x, 88 - 320 * xPanelGameObject.GetComponent<RectTransform>().anchorMin.y / 2, 0);
            menuButtonPanelGameObject.transform.Find("windowPanel").localPosition = new Vector3(menuButtonPanelGameObject.transform.localPosition.x, 0, 0);
            // Starts as the character_a dropdown so d is never null; the switch below replaces it
            // for the matching slot.
            Dropdown d = characterTabPanelGameObject.transform.Find("character_a").GetComponent<Dropdown>();
            // true when the selected character slot has no setting on this page yet. In that case
            // every character control is reset to entry 0 instead of read from the page.
            bool create = false;
            switch (nowSelectCharacterString)
            {
                case "character_a":
                    d = characterTabPanelGameObject.transform.Find("character_a").GetComponent<Dropdown>();
                    if (getNowPageClassFunction().character_a_setting == null) create = true;
                    break;
                case "character_b":
                    d = characterTabPanelGameObject.transform.Find("character_b").GetComponent<Dropdown>();
                    if (getNowPageClassFunction().character_b_setting == null) create = true;
                    break;
                case "character_c":
                    d = characterTabPanelGameObject.transform.Find("character_c").GetComponent<Dropdown>();
                    if (getNowPageClassFunction().character_c_setting == null) create = true;
                    break;
            }

            if (create)
            {
                d.value = 0;
                characterInfoPanelGameObject.transform.Find("faceDropdown").GetComponent<Dropdown>().value = 0;
                characterInfoPanelGameObject.transform.Find("moveDropdown").GetComponent<Dropdown>().value = 0;
                characterInfoPanelGameObject.transform.Find("move_upperDropdown").GetComponent<Dropdown>().value = 0;
                characterInfoPanelGameObject.transform.Find("fukidashiDropdown").GetComponent<Dropdown>().value = 0;
                characterInfoPanelGameObject.transform.Find("goodsDropdown").GetComponent<Dropdown>().value = 0;
            }
            else
            {
                // getCharacterClassFunction(string.Empty) is called again for each field below;
                // every empty field maps to entry 0 and any other value to its index in the
                // matching key list.
                if (getCharacterClassFunction(string.Empty).character == string.Empty)
                {
                    d.value = 0;
                }
                else
                {
                    d.value = characterDropdownKeyList.IndexOf(getCharacterClassFunction(string.Empty).character);
                }

                if (getCharacterClassFunction(string.Empty).face == string.Empty)
                {
                    characterInfoPanelGameObject.transform.Find("faceDropdown").GetComponent<Dropdown>().value = 0;
                }
                else
                {
                    characterInfoPanelGameObject.transform.Find("faceDropdown").GetComponent<Dropdown>().value = faceDropdownKeyList.IndexOf(getCharacterClassFunction(string.Empty).face);
                }
                if (getCharacterClassFunction(string.Empty).move == string.Empty)
                {
                    characterInfoPanelGameObject.transform.Find("moveDropdown").GetComponent<Dropdown>().value = 0;
                }
                else
                {
                    characterInfoPanelGameObject.transform.Find("moveDropdown").GetComponent<Dropdown>().value = moveDropdownKeyList.IndexOf(getCharacterClassFunction(string.Empty).move);
                }
                if (getCharacterClassFunction(string.Empty).move_upper == string.Empty)
                {
                    characterInfoPanelGameObject.transform.Find("move_upperDropdown").GetComponent<Dropdown>().value = 0;
                }
                else
                {
                    characterInfoPanelGameObject.transform.Find("move_upperDropdown").GetComponent<Dropdown>().value = moveUpperDropdownKeyList.IndexOf(getCharacterClassFunction(string.Empty).move_upper);
                }
                if (getCharacterClassFunction(string.Empty).fukidashi == string.Empty)
                {
                    characterInfoPanelGameObject.transform.Find("fukidashiDropdown").GetComponent<Dropdown>().value = 0;
                }
                else
                {
                    characterInfoPanelGameObject.transform.Find("fukidashiDropdown").GetComponent<Dropdown>().value = fukidashiDropdownKeyList.IndexOf(getCharacterClassFunction(string.Empty).fukidashi);
                }
                if (getCharacterClassFunction(string.Empty).goods == string.Empty)
                {
                    characterInfoPanelGameObject.transform.Find("goodsDropdown").GetComponent<Dropdown>().value = 0;
                }
                else
                {
                    characterInfoPanelGameObject.transform.Find("goodsDropdown").GetComponent<Dropdown>().value = goodsDropdownKeyList.IndexOf(getCharacterClassFunction(string.Empty).goods);
                }
            }
            // Refreshes which character controls can be used once all dropdown values are set.
            characterInfoInteractableFunction();
        }
        // Runs for every id, including player and full, after the panels are shown.
        inputFieldInteractableFunction(id);
    }

    /// <summary>
    /// Toggles the menu panel. Closing it restores the menu button; opening it configures the frame
    /// tools and share button for the current phase and page counts.
    /// </summary>
    public void menuButtonCallback(string mode = "")
    {
        SingletonMonoBehaviour<AudioManager>.Instance.PlaySE("click_1", false, false);
        // activeSelf is the panel's own flag, so the panel's open state decides which branch runs.
        if (menuButtonPanelGameObject.activeSelf)
        {
            menuButtonPanelGameObject.SetActive(false);
            menuButtonGameObject.SetActive(true);
            menuButtonGameObject.transform.Find("closeImage").gameObject.SetActive(false);
            menuButtonGameObject.transform.Find("menuImage").gameObject.SetActive(true);
            menuButtonGameObject.GetComponent<SVGImage>().color = new Color(1f, 0.509803f, 0.1803922f);
            // The switch back to the talk_a phase happens only when a pending change flag is set
            // and the close came from the button, with mode "button". The flag is cleared first,
            // so it fires once.
            if (changeSpreadSheetBool && mode == "button")
            {
                changeSpreadSheetBool = false;
                changePhaseTabFunction("talk_a");
            }
        }
        else
        {
            // The menu button is hidden while the panel is open, but its images and color are
            // still set for the next time it is shown.
            menuButtonPanelGameObject.SetActive(true);
            menuButtonGameObject.SetActive(false);
            menuButtonGameObject.transform.Find("closeImage").gameObject.SetActive(true);
            menuButtonGameObject.transform.Find("menuImage").gameObject.SetActive(false);
            menuButtonGameObject.GetComponent<SVGImage>().color = new Color(0.4078431f, 0.6509804f, 0.7372549f);
            Singleton.openWindowAnimationFunction(menuButtonPanelGameObject.transform.Find("windowPanel").gameObject);

            Transform tool0Panel = menuButtonPanelGameObject.transform.Find("windowPanel").Find("window").Find("tool0Panel");
            // Mission and present phases show only their own delete tool. Every other phase shows
            // the add and delete frame tools.
            if (nowPhaseString == "mission")
            {
                tool0Panel.Find("addFrame").gameObject.SetActive(false);
                tool0Panel.Find("deleteFrame").gameObject.SetActive(false);
                tool0Panel.Find("deleteMission").gameObject.SetActive(true);
                tool0Panel.Find("deletePresent").gameObject.SetActive(false);
            }
            else if (nowPhaseString == "present")
            {
                tool0Panel.Find("addFrame").gameObject.SetActive(false);
                tool0Panel.Find("deleteFrame").gameObject.SetActive(false);
                tool0Panel.Find("deleteMission").gameObject.SetActive(false);
                tool0Panel.Find("deletePresent").gameObject.SetActive(true);
            }
            else
            {
                tool0Panel.Find("addFrame").gameObject.SetActive(true);
                tool0Panel.Find("deleteFrame").gameObject.SetActive(true);
                tool0Panel.Find("deleteMission").gameObject.SetActive(false);
                tool0Panel.Find("deletePresent").gameObject.SetActive(false);
            }




            // Only talk_a and talk_b change button states; in other phases the tools keep whatever
            // interactable state they had.
            switch (nowPhaseString)
            {
                case "talk_a":
                    // A phase with one page or fewer can neither add nor delete a frame.
                    if(storyClass.talk_a.Count > 1 && storyClass.talk_a != null)
                    {
                        // Adding is blocked on the last page or when both talk lists together
                        // reach maxTotalPageInt + 1. For example, with maxTotalPageInt 9 and 6 + 4
                        // pages, 10 >= 10 disables it.
                        if (storyClass.talk_a.Count - 1 == nowPageInt || storyClass.talk_a.Count + storyClass.talk_b.Count >= maxTotalPageInt + 1)
                        {
                            tool0Panel.Find("addFrame").GetComponent<Button>().interactable = false;
                        }
                        else
                        {
                            tool0Panel.Find("addFrame").GetComponent<Button>().interactable = true;
                        }
                        tool0Panel.Find("deleteFrame").GetComponent<Button>().interactable = true;
                    }
                    else
                    {
                        tool0Panel.Find("addFrame").GetComponent<Button>().interactable = false;
                        tool0Panel.Find("deleteFrame").GetComponent<Button>().interactable = false;
                    }
                    break;
                case "talk_b":
                    if (storyClass.talk_b.Count > 1 && storyClass.talk_b != null)
                    {
                        if (storyClass.talk_b.Count - 1 == nowPageInt || storyClass.talk_a.Count + storyClass.talk_b.Count >= maxTotalPageInt + 1)
                        {
                            tool0Panel.Find("addFrame").GetComponent<Button>().interactable = false;
                        }
                        else
                        {
                            tool0Panel.Find("addFrame").GetComponent<Button>().interactable = true;
                        }
                        tool0Panel.Find("deleteFrame").GetComponent<Button>().interactable = true;
                    }
                    else
                    {
                        tool0Panel.Find("addFrame").GetComponent<Button>().interactable = false;
                        tool0Panel.Find("deleteFrame").GetComponent<Button>().interactable = false;
                    }
                    break;
            }
            // Shows used pages over the limit across both talk phases, e.g. 6 + 4 pages with
            // maxTotalPageInt 9 reads "10/10".
            tool0Panel.Find("addFrame").Find("pageText").GetComponent<Text>().text = (storyClass.talk_a.Count + storyClass.talk_b.Count) + "/" + (maxTotalPageInt + 1);

            // Sharing needs at least three talk_a pages; below that the button is disabled and
            // shows the localized error label instead of the done label.
            if (storyClass.talk_a.Count >= 3)
            {
                menuButtonPanelGameObject.transform.Find("windowPanel").Find("doneClosePanel").Find("shareButton").GetComponent<Button>().interactable = true;
                menuButtonPanelGameObject.transform.Find("windowPanel").Find("doneClosePanel").Find("shareButton").Find("Text").GetComponent<Text>().text = ScriptLocalization.Get("story/label/setting/done");
            }
            else
            {
                menuButtonPanelGameObject.transform.Find("windowPanel").Find("doneClosePanel").Find("shareButton").GetComponent<Button>().interactable = false;
                menuButtonPanelGameObject.transform.Find("windowPanel").Find("doneClosePanel").Find("shareButton").Find("Text").GetComponent<Text>().text = ScriptLocalization.Get("story/label/setting/done_error");

            }
        }
    }
}
