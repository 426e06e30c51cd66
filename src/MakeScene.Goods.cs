/*
 * Keeps three character slots (character_a to character_c) consistent when a goods item is picked,
 * lays out the goods objects and seats the characters on them, and handles the still-image and
 * effect dropdowns. Each slot stores its goods as an "id,seat" string, and the capacity and size
 * for each id are read as JSON from the localization table under "shop_goods/param/".
 * changedGoodsDropdownCallback rewrites the slots' goods strings, using goodsDoubleCheckFunction
 * to find free seats, and then calls initCharacterModelFunction. characterPositionOnGoodsFunction
 * rebuilds the goods objects from those strings, places each character at its seat's "p" child and
 * starts an animator bool. The oldGoods*String and oldGoodsMove*String fields carry each slot's
 * last goods and animation between layout calls, so a seat that has not changed keeps its
 * animation.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System.Linq;
using TMPro;
using System;

public partial class MakeScene : MonoBehaviour
{
    /// <summary>
    /// Applies a goods choice to the entry that getCharacterClassFunction returns for an empty id
    /// (the current entry, whose own id is nowSelectCharacterString), then adjusts the other two
    /// slots so the seats fit. If the current entry has no character, no goods are assigned, but
    /// the move-dropdown update and the move reset further down still run.
    /// </summary>
    public void changedGoodsDropdownCallback(Dropdown dd)
    {
        Debug.Log("人物" + goodsDropdownKeyList[dd.value]);
        // Choosing "empty" clears the current goods. If those goods have capacity 2 or more, every
        // other slot on the same goods id (any seat) is cleared as well, because those slots
        // shared one goods object in the layout.
        if (goodsDropdownKeyList[dd.value] == "empty" && getCharacterClassFunction("").character != "empty" && getCharacterClassFunction("").character != "")
        {

            if (getCharacterClassFunction("").goods != "empty" && getCharacterClassFunction("").goods != "")
            {
                // Goods strings are "id,seat", and index 0 is the id used for the parameter
                // lookup. Splitting "empty" or "" returns one element, so index 0 always exists.
                string[] goodsStringSplit = getCharacterClassFunction("").goods.Split(","[0]);
                Singleton.GoodsClass goods = JsonUtility.FromJson<Singleton.GoodsClass>(I2.Loc.ScriptLocalization.Get("shop_goods/param/" + goodsStringSplit[0]));
                string[] characterClassIdList = { "character_a", "character_b", "character_c" };
                for (int k = 0; k < 3; k++)
                {
                    if (characterClassIdList[k] != nowSelectCharacterString)
                    {
                        string[] goodsStringSplit2 = getCharacterClassFunction(characterClassIdList[k]).goods.Split(","[0]);
                        // Only ids are compared here, so "x,0" and "x,1" both match.
                        if (goodsStringSplit2[0] == goodsStringSplit[0] && goods.capacity >= 2)
                        {
                            getCharacterClassFunction(characterClassIdList[k]).goods = "empty";
                        }

                    }
                }
                getCharacterClassFunction("").goods = "empty";
            }
        }
        else if (goodsDropdownKeyList[dd.value] != "empty" && getCharacterClassFunction("").character != "empty" && getCharacterClassFunction("").character != "")
        {
            // Picking goods turns the move dropdown off and resets it to its first item. Every
            // slot left with goods also has its move set to "empty" near the end of this method.
            characterInfoPanelGameObject.transform.Find("moveDropdown").GetComponent<Dropdown>().interactable = false;
            characterInfoPanelGameObject.transform.Find("moveDropdown").GetComponent<Dropdown>().value = 0;

            // The current entry takes the exact key, seat included, and the other slots are fitted
            // around that seat.
            getCharacterClassFunction("").goods = goodsDropdownKeyList[dd.value];
            string[] goodsStringSplit = getCharacterClassFunction("").goods.Split(","[0]);
            Singleton.GoodsClass goods = JsonUtility.FromJson<Singleton.GoodsClass>(I2.Loc.ScriptLocalization.Get("shop_goods/param/" + goodsStringSplit[0]));
            string[] characterClassIdList = { "character_a", "character_b", "character_c" };
            // A capacity of 0 or below matches none of the three branches, so in that case only
            // the current entry changes.
            if (goods.capacity >= 3)
            {
                // With capacity 3 or more, each other slot, with or without a character, is moved
                // onto a free seat of the same goods unless it already sits on another seat of it.
                // Example: with current "x,0", b on "y,1" and c on "empty", b finds "x,0" taken
                // and gets "x,1", then c gets "x,2". A slot keeps its old goods only when no seat
                // is free.
                for (int k = 0; k < 3; k++)
                {
                    if (characterClassIdList[k] != nowSelectCharacterString)
                    {
                        // A slot with the same id but a different string already sits on another
                        // seat of these goods and is left alone. A slot with exactly the current
                        // string collides on the seat and falls to the else branch, where it is
                        // moved.
                        if (getCharacterClassFunction("").goods != getCharacterClassFunction(characterClassIdList[k]).goods && getCharacterClassFunction("").goods.Split(","[0])[0] == getCharacterClassFunction(characterClassIdList[k]).goods.Split(","[0])[0])
                        {
                            // goodsoneclass
                        }
                        else
                        {
                            for (int j = 0; j < goods.capacity; j++)
                            {
                                // Seats are tried from 0 upward. goodsDoubleCheckFunction sees the
                                // assignments made earlier in this loop, so two slots are not
                                // given the same seat here.
                                string rollGoods = goodsStringSplit[0] + "," + j;
                                if (!goodsDoubleCheckFunction(rollGoods))
                                {
                                    getCharacterClassFunction(characterClassIdList[k]).goods = rollGoods;
                                    break;
                                }
                            }
                        }
                    }
                    Debug.Log(getCharacterClassFunction(characterClassIdList[k]).goods);

                }
            }
            else if (goods.capacity == 2)
            {
                // With capacity 2, the current entry holds one seat, so at most one seat is left
                // for the other slots. A slot on other goods is moved onto that seat if it is
                // free. It is cleared only when both seats are taken and its own goods have a
                // capacity other than 1.
                for (int k = 0; k < 3; k++)
                {
                    if (characterClassIdList[k] != nowSelectCharacterString)
                    {
                        if (getCharacterClassFunction("").goods != getCharacterClassFunction(characterClassIdList[k]).goods && getCharacterClassFunction("").goods.Split(","[0])[0] == getCharacterClassFunction(characterClassIdList[k]).goods.Split(","[0])[0])
                        {
                            // goodsoneclass
                        }
                        else
                        {
                            if (getCharacterClassFunction(characterClassIdList[k]).goods != "empty" && getCharacterClassFunction(characterClassIdList[k]).goods != "")
                            {
                                string[] goodsStringSplit3 = getCharacterClassFunction(characterClassIdList[k]).goods.Split(","[0]);
                                Singleton.GoodsClass goods2 = JsonUtility.FromJson<Singleton.GoodsClass>(I2.Loc.ScriptLocalization.Get("shop_goods/param/" + goodsStringSplit3[0]));
                                int sameObjectCount = 0;
                                for (int j = 0; j < goods.capacity; j++)
                                {
                                    string rollGoods = goodsStringSplit[0] + "," + j;
                                    if (!goodsDoubleCheckFunction(rollGoods))
                                    {
                                        // characterButNotGoodsCount counts the slots among all
                                        // three that have a character, whether or not they have
                                        // goods. A slot whose own goods have capacity 1 keeps them
                                        // when exactly two characters are present.
                                        int characterButNotGoodsCount = 0;
                                        if (getCharacterClassFunction(characterClassIdList[0]).character != "empty" && getCharacterClassFunction(characterClassIdList[0]).character != "")
                                        {
                                            characterButNotGoodsCount++;
                                        }
                                        if (getCharacterClassFunction(characterClassIdList[1]).character != "empty" && getCharacterClassFunction(characterClassIdList[1]).character != "")
                                        {
                                            characterButNotGoodsCount++;
                                        }
                                        if (getCharacterClassFunction(characterClassIdList[2]).character != "empty" && getCharacterClassFunction(characterClassIdList[2]).character != "")
                                        {
                                            characterButNotGoodsCount++;
                                        }
                                        if ((goods2.capacity == 1) && (characterButNotGoodsCount == 2))
                                        {
                                        }
                                        else
                                        {

                                            getCharacterClassFunction(characterClassIdList[k]).goods = rollGoods;
                                        }
                                    }
                                    else
                                    {
                                        sameObjectCount++;
                                    }
                                }
                                // sameObjectCount equals the capacity only when both seats are
                                // already taken. A slot on capacity-1 goods keeps them in that
                                // case, and any other goods are cleared.
                                if ((goods.capacity == sameObjectCount) && (goods2.capacity != 1))
                                {
                                    getCharacterClassFunction(characterClassIdList[k]).goods = "empty";
                                }
                            }
                            else if (getCharacterClassFunction(characterClassIdList[k]).character == "" || getCharacterClassFunction(characterClassIdList[k]).character == "empty")
                            {
                                int sameObjectCount = 0;
                                for (int j = 0; j < goods.capacity; j++)
                                {
                                    string rollGoods = goodsStringSplit[0] + "," + j;
                                    if (!goodsDoubleCheckFunction(rollGoods))
                                    {
                                        getCharacterClassFunction(characterClassIdList[k]).goods = rollGoods;
                                        break;
                                    }
                                    sameObjectCount++;
                                }
                            }
                        }
                    }
                    Debug.Log(getCharacterClassFunction(characterClassIdList[k]).goods);


                }
                // After the two-seat pass, any other slot still holding goods of capacity 3 or
                // more is cleared.
                for (int k = 0; k < 3; k++)
                {
                    if (characterClassIdList[k] != nowSelectCharacterString && getCharacterClassFunction(characterClassIdList[k]).goods != "empty" && getCharacterClassFunction(characterClassIdList[k]).goods != "")
                    {
                        string[] goodsStringSplit2 = getCharacterClassFunction(characterClassIdList[k]).goods.Split(","[0]);
                        Singleton.GoodsClass goods2 = JsonUtility.FromJson<Singleton.GoodsClass>(I2.Loc.ScriptLocalization.Get("shop_goods/param/" + goodsStringSplit2[0]));
                        if (goods2.capacity >= 3)
                        {
                            getCharacterClassFunction(characterClassIdList[k]).goods = "empty";
                        }
                    }
                    Debug.Log(getCharacterClassFunction(characterClassIdList[k]).goods);
                }

            }
            else if (goods.capacity == 1)
            {
                // wantNum totals the seats wanted: 1 for the current entry plus each other slot's
                // goods capacity. Goods of capacity 3 or more are cleared and taken back off the
                // total, and 2 is subtracted when two slots hold capacity-2 goods. Example: b on
                // capacity 2 and c on capacity 1 give 1 + 2 + 1 = 4, which is over 3. Both b and c
                // on capacity 2 give 1 + 2 + 2 - 2 = 3, which stays.
                int goods2count = 0;
                int wantNum = 1;
                for (int k = 0; k < 3; k++)
                {
                    if (characterClassIdList[k] != nowSelectCharacterString && getCharacterClassFunction(characterClassIdList[k]).goods != "empty" && getCharacterClassFunction(characterClassIdList[k]).goods != "")
                    {
                        string[] goodsStringSplit2 = getCharacterClassFunction(characterClassIdList[k]).goods.Split(","[0]);
                        Singleton.GoodsClass goods2 = JsonUtility.FromJson<Singleton.GoodsClass>(I2.Loc.ScriptLocalization.Get("shop_goods/param/" + goodsStringSplit2[0]));
                        wantNum += goods2.capacity;
                        if (goods2.capacity >= 3)
                        {
                            getCharacterClassFunction(characterClassIdList[k]).goods = "empty";
                            wantNum -= goods2.capacity;
                        }
                        else if (goods2.capacity == 2)
                        {
                            goods2count++;
                        }
                    }
                    Debug.Log(getCharacterClassFunction(characterClassIdList[k]).goods);
                }
                if (goods2count >= 2)
                {
                    wantNum -= 2;
                }
                if (wantNum > 3)
                {
                    // Over the limit, every slot on goods of capacity 2 or more is cleared. The
                    // current entry is included in the loop, but its capacity-1 goods do not match
                    // the test.
                    for (int k = 0; k < 3; k++)
                    {

                        string[] goodsStringSplit2 = getCharacterClassFunction(characterClassIdList[k]).goods.Split(","[0]);
                        Singleton.GoodsClass goods2 = JsonUtility.FromJson<Singleton.GoodsClass>(I2.Loc.ScriptLocalization.Get("shop_goods/param/" + goodsStringSplit2[0]));
                        if (goods2.capacity >= 2)
                        {
                            getCharacterClassFunction(characterClassIdList[k]).goods = "empty";
                        }
                    }
                }
            }
        }
        // This is checked after all branches: the move dropdown stays off while the current entry
        // has goods and is turned back on once it has none.
        if (getCharacterClassFunction("").goods != "empty" && getCharacterClassFunction("").goods != "")
        {
            characterInfoPanelGameObject.transform.Find("moveDropdown").GetComponent<Dropdown>().interactable = false;
            characterInfoPanelGameObject.transform.Find("moveDropdown").GetComponent<Dropdown>().value = 0;
        }
        else
        {
            characterInfoPanelGameObject.transform.Find("moveDropdown").GetComponent<Dropdown>().interactable = true;
        }

        // Goods and move are exclusive per slot: every slot left with goods, including those
        // changed above, gets its move set to "empty".
        string[] characterClassIdList2 = { "character_a", "character_b", "character_c" };
        for (int k = 0; k < 3; k++)
        {
            if (getCharacterClassFunction(characterClassIdList2[k]).goods != "empty" && getCharacterClassFunction(characterClassIdList2[k]).goods != "")
            {
                getCharacterClassFunction(characterClassIdList2[k]).move = "empty";
            }
        }
        // Runs last, once every slot's goods and move strings are final.
        initCharacterModelFunction();

    }
    /// <summary>
    /// Returns true when any of the three slots holds exactly this "id,seat" string. The whole
    /// string is compared, so "x,0" does not match "x,1".
    /// </summary>
    private bool goodsDoubleCheckFunction(string goods)
    {
        bool chk = false;
        string[] characterClassIdList = { "character_a", "character_b", "character_c" };
        for (int k = 0; k < 3; k++)
        {
            if (goods == getCharacterClassFunction(characterClassIdList[k]).goods)
            {
                chk = true;
            }
        }
        return chk;
    }

    /// <summary>
    /// Rebuilds the goods objects under the "goods" child of characterPanelGameObject from the
    /// slots' goods strings and sizes the "goodsSize" box around them. It then seats each character
    /// at its seat transform, sets its animation, and resets the camera. A slot with a character
    /// but no goods gets an "empty" placeholder, and a slot with goods but no character is skipped.
    /// </summary>
    private void characterPositionOnGoodsFunction()
    {
        // characterCount comes from the current page's settings, while characterList holds
        // whichever character objects exist. The spacing below indexes characterList up to that
        // count.
        int characterCount = 0;
        if (getNowPageClassFunction().character_a_setting != null && getNowPageClassFunction().character_a_setting.character != "" && getNowPageClassFunction().character_a_setting.character != "empty")
        {
            characterCount++;
        }
        if (getNowPageClassFunction().character_b_setting != null && getNowPageClassFunction().character_b_setting.character != "" && getNowPageClassFunction().character_b_setting.character != "empty")
        {
            characterCount++;
        }
        if (getNowPageClassFunction().character_c_setting != null && getNowPageClassFunction().character_c_setting.character != "" && getNowPageClassFunction().character_c_setting.character != "empty")
        {
            characterCount++;
        }

        List<GameObject> characterList = new List<GameObject>();
        if (characterAGameObject != null)
            characterList.Add(characterAGameObject);
        if (characterBGameObject != null)
            characterList.Add(characterBGameObject);
        if (characterCGameObject != null)
            characterList.Add(characterCGameObject);

        // Characters are spread along x while y and z are kept: one sits at 0, two at 2.5 and
        // -2.5, three at 3.3, 0 and -3.3. For every slot that gets a goods entry below, this
        // position is overwritten by its seat.
        if (characterCount == 1)
        {
            characterList[0].transform.localPosition = new Vector3(0, characterList[0].transform.localPosition.y, characterList[0].transform.localPosition.z);
        }
        else if (characterCount == 2)
        {
            characterList[0].transform.localPosition = new Vector3(2.5f, characterList[0].transform.localPosition.y, characterList[0].transform.localPosition.z);
            characterList[1].transform.localPosition = new Vector3(-2.5f, characterList[1].transform.localPosition.y, characterList[1].transform.localPosition.z);
        }
        else if (characterCount == 3)
        {
            characterAGameObject.transform.localPosition = new Vector3(3.3f, characterAGameObject.transform.localPosition.y, characterAGameObject.transform.localPosition.z);
            characterBGameObject.transform.localPosition = new Vector3(0, characterBGameObject.transform.localPosition.y, characterBGameObject.transform.localPosition.z);
            characterCGameObject.transform.localPosition = new Vector3(-3.3f, characterCGameObject.transform.localPosition.y, characterCGameObject.transform.localPosition.z);
        }

        // goodsList holds each spawned object once. goodsQueueList maps each slot id to the object
        // it sits on, so two slots can map to one shared object.
        List<GameObject> goodsList = new List<GameObject>();
        string[] characterClassIdList = { "character_a", "character_b", "character_c" };
        Dictionary<string, GameObject> goodsQueueList = new Dictionary<string, GameObject>();

        // Running extents: x is summed over objects placed side by side, while y and z keep the
        // largest value seen.
        float goodsXSizeTotal = 0;
        float goodsYSizeTotal = 0;
        float goodsZSizeTotal = 0;

        // Old goods objects are destroyed before the rebuild. Unity's Destroy takes effect at the
        // end of the frame, so the children can be walked while they are destroyed.
        foreach (Transform n in characterPanelGameObject.transform.Find("goods"))
        {
            Destroy(n.gameObject);
        }
        // goodsEmptyCount counts slots with a character but no goods. When it is 3, the
        // placeholders are arranged with angles and depth instead of a plain row.
        int goodsEmptyCount = 0;
        for (int k = 0; k < 3; k++)
        {
            string goodsString = getCharacterClassFunction(characterClassIdList[k]).goods;
            string characterString = getCharacterClassFunction(characterClassIdList[k]).character;
            if (goodsString == "empty" || goodsString == "")
            {
                if (characterString != "empty" && characterString != "")
                {
                    goodsEmptyCount++;
                }
            }
        }


        for (int k = 0; k < 3; k++)
        {
            string goodsString = getCharacterClassFunction(characterClassIdList[k]).goods;
            string characterString = getCharacterClassFunction(characterClassIdList[k]).character;
            if (goodsString == "empty" || goodsString == "")
            {
                if (characterString != "empty" && characterString != "")
                {
                    // Placeholders use a fixed size of 3.5 on each axis instead of a param entry.
                    GameObject goods = Instantiate(Resources.Load("Prefabs/goods/empty")) as GameObject;
                    goods.transform.localScale = new Vector3(1, 1, 1);
                    goods.name = "empty";
                    goods.transform.parent = characterPanelGameObject.transform.Find("goods");
                    goods.transform.localEulerAngles = new Vector3(0, 0, 0);

                    goodsList.Add(goods);
                    goodsQueueList.Add(characterClassIdList[k], goods);
                    string[] goodsSizeSplit = {"3.5", "3.5", "3.5" };

                    // When all three are placeholders, the outer two are turned -25 and 25 degrees
                    // around y and the middle one moves to z -1. Otherwise a placeholder sits in
                    // the row like real goods.
                    if (goodsEmptyCount == 3)
                    {
                        if (k == 0)
                        {
                            // Each object is placed left of everything before it: its centre is at
                            // minus the running width, minus half its own width.
                            goods.transform.localPosition = new Vector3(-goodsXSizeTotal - float.Parse(goodsSizeSplit[0]) / 2, 0, 0);
                            goods.transform.localEulerAngles = new Vector3(0, -25f, 0);
                        }
                        else if (k == 1)
                        {
                            goods.transform.localPosition = new Vector3(-goodsXSizeTotal - float.Parse(goodsSizeSplit[0]) / 2, 0, -1f);
                        }
                        else if (k == 2)
                        {
                            goods.transform.localPosition = new Vector3(-goodsXSizeTotal - float.Parse(goodsSizeSplit[0]) / 2, 0, 0);
                            goods.transform.localEulerAngles = new Vector3(0, 25f, 0);
                        }
                    }
                    else
                    {
                        goods.transform.localPosition = new Vector3(-goodsXSizeTotal - float.Parse(goodsSizeSplit[0]) / 2, 0, 0);
                    }
                    goodsXSizeTotal += (float.Parse(goodsSizeSplit[0]));
                    if (goodsYSizeTotal < float.Parse(goodsSizeSplit[1]))
                    {
                        goodsYSizeTotal = float.Parse(goodsSizeSplit[1]);
                    }
                    if (goodsZSizeTotal < float.Parse(goodsSizeSplit[2]))
                    {
                        goodsZSizeTotal = float.Parse(goodsSizeSplit[2]);
                    }
                    continue;
                }
            }
            if ((goodsString != "empty" && goodsString != "") && (characterString != "empty" && characterString != ""))
            {
                string[] goodsStringSplit = goodsString.Split(","[0]);
                Singleton.GoodsClass goods = JsonUtility.FromJson<Singleton.GoodsClass>(I2.Loc.ScriptLocalization.Get("shop_goods/param/" + goodsStringSplit[0]));
                bool sameObject = false;
                // A second slot on the same id reuses the existing object only when capacity is 2
                // or more. Capacity-1 goods get a separate object for each slot.
                for (int w = 0; w < goodsList.Count; w++)
                {
                    if (goodsList[w].name == goodsStringSplit[0] && goods.capacity >= 2)
                    {
                        sameObject = true;
                        goodsQueueList.Add(characterClassIdList[k], goodsList[w]);
                    }
                }
                if (!sameObject)
                {
                    // The prefab is loaded by id, and the object is named with the id because the
                    // animator parameter names below are built from that name.
                    GameObject goodsObject = Instantiate(Resources.Load("Prefabs/goods/" + goodsStringSplit[0])) as GameObject;
                    goodsObject.transform.localScale = new Vector3(1, 1, 1);
                    goodsObject.name = goodsStringSplit[0];
                    goodsObject.transform.parent = characterPanelGameObject.transform.Find("goods");
                    goodsObject.transform.localEulerAngles = new Vector3(0, 0, 0);
                    goodsList.Add(goodsObject);
                    goodsQueueList.Add(characterClassIdList[k], goodsObject);

                    // The param size is "x,y,z", and each part is parsed with float.Parse.
                    string[] goodsSizeSplit = goods.size.Split(","[0]);
                    goodsObject.transform.localPosition = new Vector3(-goodsXSizeTotal - float.Parse(goodsSizeSplit[0]) / 2, 0, 0);

                    goodsXSizeTotal += (float.Parse(goodsSizeSplit[0]));
                    if (goodsYSizeTotal < float.Parse(goodsSizeSplit[1]))
                    {
                        goodsYSizeTotal = float.Parse(goodsSizeSplit[1]);
                    }
                    if (goodsZSizeTotal < float.Parse(goodsSizeSplit[2]))
                    {
                        goodsZSizeTotal = float.Parse(goodsSizeSplit[2]);
                    }
                }
            }
        }

        // Shifting by half the total width centres the row on x 0. Example: widths 3.5 then 5 give
        // centres -1.75 and -6 with a total of 8.5. Adding 4.25 moves them to 2.5 and -1.75,
        // spanning -4.25 to 4.25.
        float goodsMoveX = goodsXSizeTotal / 2;

        for (int k = 0; k < goodsList.Count; k++)
        {
            goodsList[k].transform.localPosition = new Vector3(goodsList[k].transform.localPosition.x + goodsMoveX, goodsList[k].transform.localPosition.y, goodsList[k].transform.localPosition.z);

        }
        // The box is clamped to at least 12 wide and 5 high only after centring, so the minimum
        // does not move the objects. Its depth is the deepest object.
        if (goodsXSizeTotal < 12)
        {
            goodsXSizeTotal = 12;
        }
        if (goodsYSizeTotal < 5)
        {
            goodsYSizeTotal = 5;
        }
        characterPanelGameObject.transform.Find("goodsSize").transform.localScale = new Vector3(goodsXSizeTotal, goodsYSizeTotal, goodsZSizeTotal);
        // The box is raised by half its height.
        characterPanelGameObject.transform.Find("goodsSize").transform.localPosition = new Vector3(0, goodsYSizeTotal / 2, 0);
        foreach (KeyValuePair<string, GameObject> entry in goodsQueueList)
        {
            // preMoveCheck is true when the slot's goods string equals the one stored for that
            // character on the last layout. In that case the animation chosen then is reused
            // instead of rolling a new one.
            bool preMoveCheck = false;
            GameObject characterObject = characterAGameObject;
            string nSString = "0";
            if (getCharacterClassFunction(entry.Key).goods == "empty" || getCharacterClassFunction(entry.Key).goods == "")
            {
                nSString = "0";
            }
            else
            {
                // The seat index is the part after the comma, and placeholders use seat 0.
                nSString = getCharacterClassFunction(entry.Key).goods.Split(","[0])[1];
            }
            switch (entry.Key)
            {
                case "character_a":
                    characterObject = characterAGameObject;
                    if (oldGoodsAString == getCharacterClassFunction(entry.Key).goods)
                    {
                        preMoveCheck = true;
                    }
                    Debug.Log(oldGoodsAString + "---" + getCharacterClassFunction(entry.Key).goods);
                    break;
                case "character_b":
                    characterObject = characterBGameObject;
                    if (oldGoodsBString == getCharacterClassFunction(entry.Key).goods)
                    {
                        preMoveCheck = true;
                    }

                    break;
                case "character_c":
                    characterObject = characterCGameObject;
                    if (oldGoodsCString == getCharacterClassFunction(entry.Key).goods)
                    {
                        preMoveCheck = true;
                    }
                    break;
            }
            // The character takes the world position of the goods child "p{seat}" and copies that
            // child's local Euler angles into its own local angles.
            characterObject.transform.position = (entry.Value.transform.Find("p" + nSString)).transform.position;
            characterObject.transform.localEulerAngles = (entry.Value.transform.Find("p" + nSString)).transform.localEulerAngles;


            // Only goods with a "rotate_{seat}" child get a rotator, and its GoodsRotate receives
            // the character's "metarig/hips" transform.
            if ((entry.Value.transform.Find("rotate_" + nSString)))
            {
                entry.Value.transform.Find("rotate_" + nSString).GetComponent<GoodsRotate>().hipsTransform = characterObject.transform.Find("metarig").Find("hips");
            }
            // Placeholders get no animation.
            if (entry.Value.name != "empty")
            {


                AnimatorControllerParameter[] parameters = characterObject.GetComponent<Animator>().parameters;
                List<string> parameterTypeList = new List<string>();
                for (int m = 0; m < parameters.Length; m++)
                {
                    parameterTypeList.Add(parameters[m].name);
                }
                // The seat-specific bool "{id}_{seat}" is preferred, along with variants
                // "{id}_{seat}+r0", "+r1" and so on. num counts consecutive variants from r0, so a
                // gap ends the count. Example: with r0 and r1 present but not r2, num is 2, and
                // Random.Range(0, 2) picks r0 or r1 because its integer upper bound is exclusive.
                if (parameterTypeList.Contains(entry.Value.name + "_" + nSString) || parameterTypeList.Contains(entry.Value.name + "_" + nSString + "+r0"))
                {
                    int num = 0;
                    while (parameterTypeList.Contains(entry.Value.name + "_" + nSString + "+r" + num))
                    {
                        num++;
                    }
                    string name = entry.Value.name + "_" + nSString;
                    if (num > 0)
                    {
                        name = entry.Value.name + "_" + nSString + "+r" + UnityEngine.Random.Range(0, num);
                    }
                    // On an unchanged seat the new pick is discarded. The switch below sets the
                    // bool stored from the last layout instead and keeps that name.
                    if (!preMoveCheck)
                    {
                        characterObject.GetComponent<Animator>().SetBool(name, true);

                    }
                    switch (entry.Key)
                    {
                        case "character_a":
                            if (preMoveCheck)
                            {
                                characterObject.GetComponent<Animator>().SetBool(oldGoodsMoveAString, true);
                                name = oldGoodsMoveAString;
                            }
                            // Each call appends the name to the slot's move list and stores the
                            // goods and name, so the next layout can detect an unchanged seat.
                            charaAMoveList.Add(name);
                            oldGoodsMoveAString = name;
                            oldGoodsAString = getCharacterClassFunction(entry.Key).goods;
                            break;
                        case "character_b":
                            if (preMoveCheck)
                            {
                                characterObject.GetComponent<Animator>().SetBool(oldGoodsMoveBString, true);
                                name = oldGoodsMoveBString;
                            }
                            charaBMoveList.Add(name);
                            oldGoodsMoveBString = name;
                            oldGoodsBString = getCharacterClassFunction(entry.Key).goods;

                            break;
                        case "character_c":
                            if (preMoveCheck)
                            {
                                characterObject.GetComponent<Animator>().SetBool(oldGoodsMoveCString, true);
                                name = oldGoodsMoveCString;
                            }
                            charaCMoveList.Add(name);
                            oldGoodsMoveCString = name;
                            oldGoodsCString = getCharacterClassFunction(entry.Key).goods;
                            break;
                    }
                }
                else
                {
                    // No seat-specific parameter exists, so the generic id name is used with its
                    // own "+rN" variants. With no variants it is the plain id.
                    int num = 0;
                    while (parameterTypeList.Contains(entry.Value.name + "+r" + num))
                    {
                        num++;
                    }
                    string name = entry.Value.name;
                    if (num > 0)
                    {
                        name = entry.Value.name + "+r" + UnityEngine.Random.Range(0, num);
                    }
                    if (!preMoveCheck)
                    {
                        characterObject.GetComponent<Animator>().SetBool(name, true);
                    }
                    switch (entry.Key)
                    {
                        case "character_a":
                            if (preMoveCheck)
                            {
                                characterObject.GetComponent<Animator>().SetBool(oldGoodsMoveAString, true);
                                name = oldGoodsMoveAString;
                            }
                            charaAMoveList.Add(name);
                            oldGoodsMoveAString = name;
                            oldGoodsAString = getCharacterClassFunction(entry.Key).goods;
                            break;
                        case "character_b":
                            if (preMoveCheck)
                            {
                                characterObject.GetComponent<Animator>().SetBool(oldGoodsMoveBString, true);
                                name = oldGoodsMoveBString;
                            }
                            charaBMoveList.Add(name);
                            oldGoodsMoveBString = name;
                            oldGoodsBString = getCharacterClassFunction(entry.Key).goods;

                            break;
                        case "character_c":
                            if (preMoveCheck)
                            {
                                characterObject.GetComponent<Animator>().SetBool(oldGoodsMoveCString, true);
                                name = oldGoodsMoveCString;
                            }
                            charaCMoveList.Add(name);
                            oldGoodsMoveCString = name;
                            oldGoodsCString = getCharacterClassFunction(entry.Key).goods;
                            break;
                    }
                }
            }

            // On a seesaw, both seats share the "rotate_0" rotator. Seat 1 sets its
            // characterRotateY to 180 and seat 0 to 0, and the hips reference is that of the last
            // rider processed.
            if ((entry.Value.name == "seesaw") && (nSString == "1"))
            {
                entry.Value.transform.Find("rotate_0").GetComponent<GoodsRotate>().hipsTransform = characterObject.transform.Find("metarig").Find("hips");
                entry.Value.transform.Find("rotate_0").GetComponent<GoodsRotate>().characterRotateY = 180;
            }
            else if ((entry.Value.name == "seesaw") && (nSString == "0"))
            {
                entry.Value.transform.Find("rotate_0").GetComponent<GoodsRotate>().hipsTransform = characterObject.transform.Find("metarig").Find("hips");
                entry.Value.transform.Find("rotate_0").GetComponent<GoodsRotate>().characterRotateY = 0;
            }

            // Every character whose page goods contain "seesaw" has its "seesaw_{seat}" bool
            // turned off now and on again one frame later through DelaySeesawMethod, so the
            // riders' bools come back together. This block runs once per queue entry on a seesaw,
            // so with two riders it runs twice.
            if (entry.Value.name == "seesaw")
            {
                if (characterAGameObject != null)
                {
                    if (getNowPageClassFunction().character_a_setting.goods.IndexOf("seesaw") > -1)
                    {
                        string[] goodsNSSplit = getNowPageClassFunction().character_a_setting.goods.Split(","[0]);
                        characterAGameObject.GetComponent<Animator>().SetBool("seesaw_" + goodsNSSplit[1], false);
                        StartCoroutine(DelaySeesawMethod(1, () =>
                        {
                            Debug.Log("Delay seesaw call");
                            characterAGameObject.GetComponent<Animator>().SetBool("seesaw_" + goodsNSSplit[1], true);
                        }));
                    }
                }

                if (characterBGameObject != null)
                {
                    if (getNowPageClassFunction().character_b_setting.goods.IndexOf("seesaw") > -1)
                    {
                        string[] goodsNSSplit = getNowPageClassFunction().character_b_setting.goods.Split(","[0]);
                        characterBGameObject.GetComponent<Animator>().SetBool("seesaw_" + goodsNSSplit[1], false);
                        StartCoroutine(DelaySeesawMethod(1, () =>
                        {
                            Debug.Log("Delay seesaw call");
                            characterBGameObject.GetComponent<Animator>().SetBool("seesaw_" + goodsNSSplit[1], true);
                        }));
                    }
                }
                if (characterCGameObject != null)
                {
                    if (getNowPageClassFunction().character_c_setting.goods.IndexOf("seesaw") > -1)
                    {
                        string[] goodsNSSplit = getNowPageClassFunction().character_c_setting.goods.Split(","[0]);
                        characterCGameObject.GetComponent<Animator>().SetBool("seesaw_" + goodsNSSplit[1], false);
                        StartCoroutine(DelaySeesawMethod(1, () =>
                        {
                            Debug.Log("Delay seesaw call");
                            characterCGameObject.GetComponent<Animator>().SetBool("seesaw_" + goodsNSSplit[1], true);
                        }));
                    }
                }
            }

        }
        // The camera reset runs after the layout. The stored rotate and zoom values, when not
        // null, are then applied again after it.
        mainCameraGameObject.GetComponent<SetCamPos>().resetCameraFunction();
        if (getCommonClassFunction().rotate != null)
        {
            changedRotateFunction(getCommonClassFunction().rotate);
        }

        if (getCommonClassFunction().zoom != null)
        {
            changedZoomFunction(getCommonClassFunction().zoom);
        }
    }
    /// <summary>
    /// Yields null once per frame, delayFrameCount times, then runs the action. With 0 or less, the
    /// action runs inside StartCoroutine before it returns.
    /// </summary>
    private IEnumerator DelaySeesawMethod(int delayFrameCount, Action action)
    {
        for (var i = 0; i < delayFrameCount; i++)
        {
            yield return null;
        }
        action.Invoke();
    }
    /// <summary>
    /// Same frame delay and call as DelaySeesawMethod.
    /// </summary>
    private IEnumerator DelayAnimationMethod(int delayFrameCount, Action action)
    {
        for (var i = 0; i < delayFrameCount; i++)
        {
            yield return null;
        }
        action.Invoke();
    }

    /// <summary>
    /// Stores the still key in the common settings and shows a solid colour, an SVG still, or
    /// neither. Keys take the form "empty", "color_{html colour}", or "still_{asset}" with an
    /// optional "_{W}x{H}".
    /// </summary>
    public void changedStillDropdownCallback(Dropdown dd)
    {
        Debug.Log("静止画" + stillDropdownKeyList[dd.value]);
        getCommonClassFunction().still = stillDropdownKeyList[dd.value];
        if (stillDropdownKeyList[dd.value] == "empty")
        {
            stillImage.gameObject.SetActive(false);
            stillColorImage.gameObject.SetActive(false);
        }
        else
        {
            // The key is split on every "_", so the colour and asset parts must not contain one.
            string[] splitedString = stillDropdownKeyList[dd.value].Split("_"[0]);
            // A prefix other than "color" or "still" leaves both images as they are, though the
            // key is still stored.
            if (splitedString[0] == "color")
            {
                stillImage.gameObject.SetActive(false);
                stillColorImage.gameObject.SetActive(true);
                Color color;
                if (ColorUtility.TryParseHtmlString(splitedString[1], out color))    // RGBA("#FF8040FF") etc.
                {
                    stillColorImage.color = color;
                }
                else
                {
                    // A colour string that does not parse falls back to opaque white.
                    stillColorImage.color = new Color(1, 1, 1);
                }
            }
            else if (splitedString[0] == "still")
            {
                stillImage.gameObject.SetActive(true);
                stillColorImage.gameObject.SetActive(false);

                stillImage.vectorGraphics = Resources.Load<SVGImporter.SVGAsset>("SVG/still/" + splitedString[1]);
                // The default size is 568 by 320 when no size part is given. "still_a_640x480"
                // gives 640 by 480, and int.Parse throws on parts that are not numbers.
                string[] sizeStrings = { "568", "320" };
                if (splitedString.Length == 3)
                {
                    sizeStrings = splitedString[2].Split("x"[0]);
                }
                stillImage.GetComponent<RectTransform>().sizeDelta = new Vector2(int.Parse(sizeStrings[0]), int.Parse(sizeStrings[1]));

            }
        }
        // Runs for every key, "empty" included.
        changeFullTextBackgroundFunction();
    }
    /// <summary>
    /// Stores the effect key and runs it. For "black_out_in" and "white_out_in", every child of the
    /// "effect" container is hidden first and the effect is run with "dropdown" as its second
    /// argument. All other keys run with "".
    /// </summary>
    public void changedEffectDropdownCallback(Dropdown dd)
    {
        Debug.Log("効果" + effectDropdownKeyList[dd.value]);
        getCommonClassFunction().effect = effectDropdownKeyList[dd.value];
        string effectString = effectDropdownKeyList[dd.value];

        if ((effectString != "black_out_in") && (effectString != "white_out_in"))
        {
            runEffectFunction(effectString, "");
        }
        else
        {
            foreach (Transform n in characterPanelGameObject.transform.Find("effect"))
            {
                n.gameObject.SetActive(false);
            }
            runEffectFunction(effectString, "dropdown");
        }
    }

}
