/*
 * Sets up the three character slots (a, b, c) for the current page and fills the editor and
 * mission dropdowns from localization terms. initCharacterModelFunction clears the three move
 * lists and builds each named character. It resets that character's Animator bools and turns on
 * one lower-body motion, picking among numbered "+rN" variants when they exist. It then calls the
 * goods-position, upper-body and cancel steps in that order. initCharacterPropsFunction shows one
 * hand prop per move, keeping random choices in per-character dictionaries, and spawns a caught
 * fish with a short tween. The dropdown methods add a label option first, so option indexes run
 * one or two ahead of their key lists.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using I2.Loc;
using SVGImporter;

public partial class MakeScene : MonoBehaviour{

  /// <summary>
  /// Picks a prop name from moveName and shows only that prop in the right hand. The choice is
  /// remembered per character and move, so a random colour stays the same when the move is applied
  /// again. For chara "a", for example, "sit_scoopo" stores one of three scoop colours in
  /// randomPropsADictionary, and later calls return that same colour.
  /// </summary>
  private void initCharacterPropsFunction(string chara, GameObject characterGo, string moveName){ // プロップの処理開始
    // This new dictionary is kept only when chara is not "a", "b" or "c". In that case the choice
    // is discarded on return and drawn again next time.
    Dictionary<string, string> dc = new Dictionary<string, string>();
    if(chara == "a") dc = randomPropsADictionary;
    else if(chara == "b") dc = randomPropsBDictionary;
    else if(chara == "c") dc = randomPropsCDictionary;

    // Each Find returns null if that bone is missing, and the next Find would then throw. Every
    // prop child is hidden first so that at most one shows.
    Transform props = characterGo.transform.Find("metarig").Find("hips").Find("spine").Find("chest").Find("shoulder_R").Find("upper_arm_R").Find("forearm_R").Find("hand_R").Find("props"); // プロップ初期化
    foreach(Transform node in props){
      node.gameObject.SetActive(false);
    }
    
    // Stays empty when moveName matches no case below, which means no prop is shown.
    string goodsName = string.Empty; // プロップによって挙動を変える
    if(moveName == "sit_scoopo"){
      string[] goodsArray = new string[]{"scoop_blue", "scoop_red", "scoop_yellow"}; // 金魚すくいは色をランダムで
      // Random.Range with ints excludes its maximum, so with three names the index is 0, 1 or 2.
      goodsName = goodsArray[UnityEngine.Random.Range(0, goodsArray.Length)];
    }else if(moveName == "upper_kasa_loop" || moveName == "u+upper_kasa_loop"){
      string[] goodsArray = new string[]{"kasa_b", "kasa_b_shima", "kasa_r", "kasa_r_shima", "kasa_y", "kasa_y_shima"}; // 傘は色をランダムで
      goodsName = goodsArray[UnityEngine.Random.Range(0, goodsArray.Length)];
    }else if(moveName.IndexOf("sit_raise_rod_finish&") > -1 || moveName == "u+sit_raise_rod_finish" || moveName == "u+sit_throw_rod" || moveName == "sit_throw_rod" || moveName == "sit_wait_rod_1" || moveName == "sit_wait_rod_2" || moveName == "sit_raise_rod_hit" || moveName == "sit_raise_rod_finish" || moveName == "standing_with_rod_1" || moveName == "standing_with_rod_2" || moveName == "stand_rod_raise_finish" || moveName == "sit_wait_sleep_1" || moveName == "sit_put_rod" || moveName == "sit_sleeping_2" || moveName == "stand_raise_support_1"){
      goodsName = "sao";
    }else if(moveName.IndexOf("talk_upper_douzo_sara&") > -1){
      // For "X&Y" this takes "Y", the text between the first and second "&". If nothing follows
      // the "&", goodsName is empty and no prop is shown.
      goodsName = moveName.Split("&"[0])[1];
    }else if(moveName == "talk_upper_phone" || moveName == "talk_upper_phone_use" || moveName == "u+talk_upper_phone" || moveName == "u+talk_upper_phone_use"){
      goodsName = "smartphone";
    }else if(moveName == "stage+r0" || moveName == "stage+r2"){
      string[] goodsArray = new string[]{"penlight_pink", "penlight_orange", "penlight_mint", "penlight_green"};
      goodsName = goodsArray[UnityEngine.Random.Range(0, goodsArray.Length)];
    }else if(moveName == "stage_0+r1" || moveName == "stage_0+r2"){
      goodsName = "microphone";
    }else if(moveName == "stage+r3"){
      goodsName = "penlight_set";
    }else if(moveName == "shichirin" || moveName == "u+props_upper_uchiwa_loop"){
      string[] goodsArray = new string[]{"uchiwa_mint", "uchiwa_pink", "uchiwa_red", "uchiwa_yellow"};
      goodsName = goodsArray[UnityEngine.Random.Range(0, goodsArray.Length)];
    }else if(moveName == "bbq+r0"){ // BBQは二度目以降はプロップだけ
      goodsName = "sara";
    }else if(moveName == "bbq+r1"){
      goodsName = "tongu";
    }else{
      // Any move not listed in this switch leaves goodsName empty.
      switch(moveName){
        case "u+props_upper_cup_loop":
          goodsName = "cup";
        break;
        case "u+props_upper_glass_loop":
          string[] goodsArray = new string[]{"glass2_orange", "glass_blue", "glass_orange"};
          goodsName = goodsArray[UnityEngine.Random.Range(0, goodsArray.Length)];
        break;
        case "u+props_upper_ice_loop":
          string[] goodsArray2 = new string[]{"ice_choko", "ice_ichigo", "ice_maccya", "ice_vanira"};
          goodsName = goodsArray2[UnityEngine.Random.Range(0, goodsArray2.Length)];
        break;
        case "u+props_upper_icetriple_loop":
          goodsName = "ice_triple";
        break;
        case "u+props_upper_kushi_loop":
          goodsName = "kushi_fish";
        break;
        case "u+props_upper_lemon_loop":
          goodsName = "lemon";
        break;
        case "u+props_upper_sara_loop":
          goodsName = "sara";
        break;
        case "u+props_upper_tongu_loop":
          goodsName = "tongu";
        break;
        case "u+upper_furasuko_loop":
          goodsName = "furasuko";
        break;
      }
    }
    
    // The first call for a move stores the pick, even an empty one. Later calls overwrite the
    // fresh random pick with the stored value.
    if(!dc.ContainsKey(moveName)) dc.Add(moveName, goodsName);
    else goodsName = dc[moveName];
    
    Transform handL = characterGo.transform.Find("metarig").Find("hips").Find("spine").Find("chest").Find("shoulder_L").Find("upper_arm_L").Find("forearm_L").Find("hand_L");
    // Removes the left-hand penlight copy made by an earlier call, so copies don't pile up when
    // moves change.
    if(handL.Find("penlight") != null) Destroy(handL.Find("penlight").gameObject);
    
    if(goodsName != string.Empty){ // プロップが選択されているなら？
      // The chosen name must be a child of props, or Find returns null and this line throws.
      props.Find(goodsName).gameObject.SetActive(true); // プロップを表示
      if(moveName == "stage+r0"){ // ペンライトなら左手にも持たせる
        // Clones the prop that was just activated, so the copy starts visible. The fixed local
        // position, rotation and the original's local scale then replace whatever the reparenting
        // kept.
        GameObject penlight = Instantiate(props.Find(goodsName).gameObject);
        penlight.transform.parent = handL;
        penlight.transform.localPosition = new Vector3(-0.142f, 0.349f, 0.034f);
        penlight.transform.localScale = props.Find(goodsName).localScale;
        penlight.transform.localEulerAngles = new Vector3(-90, 0, 0);
        // This name is what the lookup above finds and destroys on the next call.
        penlight.name = "penlight";
      }
    }
    
    // Removes every fish from a previous catch on each call, whether or not a new fish follows.
    foreach(Transform node in characterPanelGameObject.transform.Find("fish")){ // 魚を消す
      Destroy(node.gameObject);
    }
    if(moveName.IndexOf("sit_raise_rod_finish&") > -1){ // 釣りで釣れたなら
      // For "sit_raise_rod_finish&K" this gives K. The key "empty" means nothing was caught, so no
      // fish is spawned.
      string fishKey = moveName.Split("&"[0])[1]; // 釣った魚を取得
      if(fishKey != "empty"){ // エンプティじゃないなら
        // The fish parameters are JSON stored under the localized term "fish/param/<key>". Its
        // scale sets a uniform size and its position sets the inner image's height.
        Singleton.FishClass fishClass = JsonUtility.FromJson<Singleton.FishClass>(ScriptLocalization.Get("fish/param/" + fishKey));
        GameObject fish = Instantiate(Resources.Load("Prefabs/IndexScene/fish")) as GameObject;
        fish.transform.Find("Image").Find("Image").GetComponent<SVGImporter.SVGRenderer>().vectorGraphics = Resources.Load<SVGAsset>("SVG/fish/" + fishKey);
        fish.GetComponent<Fish>().camera = mainCameraGameObject;
        fish.transform.localScale = new Vector3(fishClass.scale, fishClass.scale, fishClass.scale);
        fish.transform.Find("Image").transform.localPosition = new Vector3(0f, fishClass.position, 0f);
        fish.name = fishKey;
        fish.transform.parent = characterPanelGameObject.transform.Find("fish");
        // The fish follows these three local points linearly over 0.8 s after a 0.2 s delay,
        // ending at (0, 0, 2.5).
        Vector3[] positionArray = new Vector3[3]{new Vector3(0f, -9f, 16f), new Vector3(0f, 12f, 8f), new Vector3(0f, 0f, 2.5f)};
        fish.transform.position = new Vector3(0, -9, 16);
        iTween.MoveTo(fish, iTween.Hash("path", positionArray, "easeType", "linear", "delay", 0.2f, "time", 0.8f, "isLocal", true));
        // These two tweens make a small bounce once the path ends at 1.0 s: up to y 0.5 in 0.1 s,
        // then back to y 0 at 1.1 s.
        iTween.MoveTo(fish, iTween.Hash("y", 0.5f, "easeType", "easeOutQuad", "delay", 1f, "time", 0.1f, "isLocal", true));
        iTween.MoveTo(fish, iTween.Hash("y", 0, "easeType", "easeInQuad", "delay", 1.1f, "time", 0.1f, "isLocal", true));
      }
    }
  }

  /// <summary>
  /// Slots whose setting is null are left untouched. Slots with a setting whose character is empty
  /// or "empty" have their object destroyed and the field set to null. Every other slot is built
  /// with index 0, 1 or 2 and gets a lower-body motion only when no goods are set.
  /// </summary>
  private void initCharacterModelFunction(){
    charaAMoveList = new List<string>();
    charaBMoveList = new List<string>();
    charaCMoveList = new List<string>();
    if(getNowPageClassFunction().character_a_setting != null){
      if(getNowPageClassFunction().character_a_setting.character != string.Empty && getNowPageClassFunction().character_a_setting.character != "empty"){ // キャラ名が未入力か"empty"以外なら処理続行
        addCharacterSingleModelFunction(0, getNowPageClassFunction().character_a_setting.character);
        if(getNowPageClassFunction().character_a_setting.character != string.Empty && getNowPageClassFunction().character_a_setting.character != "empty"){ // キャラ設定が存在するなら
          if(getNowPageClassFunction().character_a_setting.face != string.Empty) changeCharacterTextureFunction(characterAGameObject, getNowPageClassFunction().character_a_setting.character, getNowPageClassFunction().character_a_setting.face);
          // Every parameter is set to false before one motion is turned on, so a motion left on by
          // the previous page doesn't keep playing.
          AnimatorControllerParameter[] aParameters = characterAGameObject.GetComponent<Animator>().parameters; // 全てのパラメーターをfalseに設定（初期化）
          List<string> aParameterList = new List<string>();
          for(var i = 0; i < aParameters.Length; i++){
            characterAGameObject.GetComponent<Animator>().SetBool(aParameters[i].name, false);
            aParameterList.Add(aParameters[i].name);
          }
          if(getNowPageClassFunction().character_a_setting.move != string.Empty) {
            // When goods are set, no lower-body motion is started at this point.
            if(getNowPageClassFunction().character_a_setting.goods == "empty" || getNowPageClassFunction().character_a_setting.goods == string.Empty) { // プロップがないキャラならモーションだけ
              var aMove = getNowPageClassFunction().character_a_setting.move;
              var a = 0;
              // Counts consecutive variants starting at +r0. With "walk+r0" and "walk+r1" but no
              // "walk+r2", a ends at 2 and the pick is "walk+r0" or "walk+r1". A gap stops the
              // count, so "walk+r0" plus "walk+r2" gives only +r0. Without a +r0 variant, the
              // plain name is used.
              while(aParameterList.Contains(aMove + "+r" + a)){ // 選択モーション名＋rxから選択可能なモーションを調べ
                a++;
              }
              if(a > 0) aMove = aMove + "+r" + UnityEngine.Random.Range(0, a);
              characterAGameObject.GetComponent<Animator>().SetBool(aMove, true); // それをランダムで再生
              // Records each bool turned on for this character. The upper-body step appends to the
              // same list.
              charaAMoveList.Add(aMove);
            }
          }
        }
      }else{ // キャラ名が未入力か"empty"ならオブジェクトを削除
        // Destroy takes effect at the end of the frame. Nulling the field right away lets later
        // code see that the slot is empty.
        Destroy(characterAGameObject);
        characterAGameObject = null;
      }
    }
    // Same steps as slot a, for slot b with model index 1.
    if(getNowPageClassFunction().character_b_setting != null){
      if(getNowPageClassFunction().character_b_setting.character != string.Empty && getNowPageClassFunction().character_b_setting.character != "empty"){ // キャラ名が未入力か"empty"以外なら処理続行
        addCharacterSingleModelFunction(1, getNowPageClassFunction().character_b_setting.character);
        if(getNowPageClassFunction().character_b_setting.character != string.Empty && getNowPageClassFunction().character_b_setting.character != "empty"){ // キャラ設定が存在するなら
          if(getNowPageClassFunction().character_b_setting.face != string.Empty) changeCharacterTextureFunction(characterBGameObject, getNowPageClassFunction().character_b_setting.character, getNowPageClassFunction().character_b_setting.face);
          AnimatorControllerParameter[] bParameters = characterBGameObject.GetComponent<Animator>().parameters; // 全てのパラメーターをfalseに設定（初期化）
          List<string> bParameterList = new List<string>();
          for(var i = 0; i < bParameters.Length; i++){
            characterBGameObject.GetComponent<Animator>().SetBool(bParameters[i].name, false);
            bParameterList.Add(bParameters[i].name);
          }
          if(getNowPageClassFunction().character_b_setting.move != string.Empty) {
            if(getNowPageClassFunction().character_b_setting.goods == "empty" || getNowPageClassFunction().character_b_setting.goods == string.Empty) { // プロップがないキャラならモーションだけ
              var bMove = getNowPageClassFunction().character_b_setting.move;
              var b = 0;
              while(bParameterList.Contains(bMove + "+r" + b)){ // 選択モーション名＋rxから選択可能なモーションを調べ
                b++;
              }
              if(b > 0) bMove = bMove + "+r" + UnityEngine.Random.Range(0, b);
              characterBGameObject.GetComponent<Animator>().SetBool(bMove, true); // それをランダムで再生
              charaBMoveList.Add(bMove);
            }
          }
        }
      }else{ // キャラ名が未入力か"empty"ならオブジェクトを削除
        Destroy(characterBGameObject);
        characterBGameObject = null;
      }
    }
    // Same steps as slot a, for slot c with model index 2.
    if(getNowPageClassFunction().character_c_setting != null){
      if(getNowPageClassFunction().character_c_setting.character != string.Empty && getNowPageClassFunction().character_c_setting.character != "empty"){ // キャラ名が未入力か"empty"以外なら処理続行
        addCharacterSingleModelFunction(2, getNowPageClassFunction().character_c_setting.character);
        if(getNowPageClassFunction().character_c_setting.character != string.Empty && getNowPageClassFunction().character_c_setting.character != "empty"){ // キャラ設定が存在するなら
          if(getNowPageClassFunction().character_c_setting.face != string.Empty) changeCharacterTextureFunction(characterCGameObject, getNowPageClassFunction().character_c_setting.character, getNowPageClassFunction().character_c_setting.face);
          AnimatorControllerParameter[] cParameters = characterCGameObject.GetComponent<Animator>().parameters; // 全てのパラメーターをfalseに設定（初期化）
          List<string> cParameterList = new List<string>();
          for(var i = 0; i < cParameters.Length; i++){
            characterCGameObject.GetComponent<Animator>().SetBool(cParameters[i].name, false);
            cParameterList.Add(cParameters[i].name);
          }
          if(getNowPageClassFunction().character_c_setting.move != string.Empty) {
            if(getNowPageClassFunction().character_c_setting.goods == "empty" || getNowPageClassFunction().character_c_setting.goods == string.Empty) { // プロップがないキャラならモーションだけ
              var cMove = getNowPageClassFunction().character_c_setting.move;
              var c = 0;
              while(cParameterList.Contains(cMove + "+r" + c)){ // 選択モーション名＋rxから選択可能なモーションを調べ
                c++;
              }
              if(c > 0) cMove = cMove + "+r" + UnityEngine.Random.Range(0, c);
              characterCGameObject.GetComponent<Animator>().SetBool(cMove, true); // それをランダムで再生
              charaCMoveList.Add(cMove);
            }
          }
        }
      }else{ // キャラ名が未入力か"empty"ならオブジェクトを削除
        Destroy(characterCGameObject);
        characterCGameObject = null;
      }
    }
    // These run after every model exists and its lower-body bool is set. The upper-body motion is
    // added on top rather than replacing it.
    characterPositionOnGoodsFunction();
    initCharacterUpperMoveFunction();
    initCharacterMoveCancelFunction();
  }

  /// <summary>
  /// Turns on the move_upper motion for each named character, using the same "+rN" variant count as
  /// the lower-body step. It does not reset parameters, so the lower-body bool set earlier stays on
  /// alongside it.
  /// </summary>
  private void initCharacterUpperMoveFunction(){
    if(getNowPageClassFunction().character_a_setting != null){
      if(getNowPageClassFunction().character_a_setting.character != string.Empty && getNowPageClassFunction().character_a_setting.character != "empty"){ // キャラ名が未入力か"empty"以外なら処理続行
        if(getNowPageClassFunction().character_a_setting.move_upper != string.Empty) {
          // Only the names are needed here; the false reset was already done in
          // initCharacterModelFunction.
          AnimatorControllerParameter[] aParameters = characterAGameObject.GetComponent<Animator>().parameters; // 全てのパラメーター名を取得
          List<string> aParameterList = new List<string>();
          for(var i = 0; i < aParameters.Length; i++){
            aParameterList.Add(aParameters[i].name);
          }
          // The chosen name is appended after the lower-body move, so a list can hold two entries.
          var aMove = getNowPageClassFunction().character_a_setting.move_upper;
          var a = 0;
          while(aParameterList.Contains(aMove + "+r" + a)){ // 選択モーション名＋rxから選択可能なモーションを調べ
            a++;
          }
          if(a > 0) aMove = aMove + "+r" + UnityEngine.Random.Range(0, a);
          characterAGameObject.GetComponent<Animator>().SetBool(aMove, true); // それをランダムで再生
          charaAMoveList.Add(aMove);
        }
      }else{ // キャラ名が未入力か"empty"ならオブジェクトを削除
        Destroy(characterAGameObject);
        characterAGameObject = null;
      }
    }
    if(getNowPageClassFunction().character_b_setting != null){
      if(getNowPageClassFunction().character_b_setting.character != string.Empty && getNowPageClassFunction().character_b_setting.character != "empty"){ // キャラ名が未入力か"empty"以外なら処理続行
        if(getNowPageClassFunction().character_b_setting.move_upper != string.Empty) {
          AnimatorControllerParameter[] bParameters = characterBGameObject.GetComponent<Animator>().parameters; // 全てのパラメーター名を取得
          List<string> bParameterList = new List<string>();
          for(var i = 0; i < bParameters.Length; i++){
            bParameterList.Add(bParameters[i].name);
          }
          var bMove = getNowPageClassFunction().character_b_setting.move_upper;
          var b = 0;
          while(bParameterList.Contains(bMove + "+r" + b)){ // 選択モーション名＋rxから選択可能なモーションを調べ
            b++;
          }
          if(b > 0) bMove = bMove + "+r" + UnityEngine.Random.Range(0, b);
          characterBGameObject.GetComponent<Animator>().SetBool(bMove, true); // それをランダムで再生
          charaBMoveList.Add(bMove);
        }
      }else{ // キャラ名が未入力か"empty"ならオブジェクトを削除
        Destroy(characterBGameObject);
        characterBGameObject = null;
      }
    }
    if(getNowPageClassFunction().character_c_setting != null){
      if(getNowPageClassFunction().character_c_setting.character != string.Empty && getNowPageClassFunction().character_c_setting.character != "empty"){ // キャラ名が未入力か"empty"以外なら処理続行
        if(getNowPageClassFunction().character_c_setting.move_upper != string.Empty) {
          AnimatorControllerParameter[] cParameters = characterCGameObject.GetComponent<Animator>().parameters; // 全てのパラメーター名を取得
          List<string> cParameterList = new List<string>();
          for(var i = 0; i < cParameters.Length; i++){
            cParameterList.Add(cParameters[i].name);
          }
          var cMove = getNowPageClassFunction().character_c_setting.move_upper;
          var c = 0;
          while(cParameterList.Contains(cMove + "+r" + c)){ // 選択モーション名＋rxから選択可能なモーションを調べ
            c++;
          }
          if(c > 0) cMove = cMove + "+r" + UnityEngine.Random.Range(0, c);
          characterCGameObject.GetComponent<Animator>().SetBool(cMove, true); // それをランダムで再生
          charaCMoveList.Add(cMove);
        }
      }else{ // キャラ名が未入力か"empty"ならオブジェクトを削除
        Destroy(characterCGameObject);
        characterCGameObject = null;
      }
    }
  }

  /// <summary>
  /// The pressed button becomes non-interactable, which marks the panel's current mode for the
  /// dropdown setup. Its sibling is re-enabled so the user can switch back. The parent's name, such
  /// as "fish_1", selects which panel is rebuilt.
  /// </summary>
  public void missionChangeFishCatFunction(GameObject go){ // 漁と猫を切り替え
    go.GetComponent<Button>().interactable = false;
    if(go.name == "fishButton"){
      go.transform.parent.Find("catButton").GetComponent<Button>().interactable = true;
      initMissionDropdownFunction(go.transform.parent.name); // 漁対象一覧
    }else{
      go.transform.parent.Find("fishButton").GetComponent<Button>().interactable = true;
      initMissionCatDropdownFunction(go.transform.parent.name); // 猫対象一覧
    }
  }

  /// <summary>
  /// For panelName "fish_2", splitting on "_" gives panelNumber 2. An empty name rebuilds every
  /// panel in fish mode. A name without "_" or with a non-numeric suffix throws.
  /// </summary>
  private void initMissionDropdownFunction(string panelName = ""){ // 漁ドロップダウンセットアップ
    int panelNumber = 0;
    if(panelName != string.Empty) panelNumber = int.Parse(panelName.Split("_"[0])[1]);
    fishDropdownKeyList = new List<string>();
    List<string> fishList = LocalizationManager.GetTermsList("fish/name");
    for(var i = 0; i < fishList.Count; i++){
      // A term such as "fish/name/K" yields K. Option i of a fish dropdown matches key i-1,
      // because option 0 is the label.
      fishDropdownKeyList.Add(fishList[i].Split("/"[0])[2]); // fish/name/dog 2番目をセット
    }
    for(var i = 0; i < 3; i++){
      Button fishButton = missionPresentPanelGameObject.transform.Find("window").Find("fish_" + i).Find("fishButton").GetComponent<Button>();
      // A non-interactable fish button means this panel is in fish mode, which is set by
      // missionChangeFishCatFunction.
      if(!fishButton.interactable){ // ボタンが選択されてない（＝→漁のミッション設定パネル）
        if(i == panelNumber || panelName == string.Empty){ // 空のパネル 目指すパネルだけ
          Dropdown fishDropdown = missionPresentPanelGameObject.transform.Find("window").Find("fish_" + i).Find("fishDropdown").GetComponent<Dropdown>();
          Dropdown numberDropdown = missionPresentPanelGameObject.transform.Find("window").Find("fish_" + i).Find("numberDropdown").GetComponent<Dropdown>();
          numberDropdown.interactable = true;
          fishDropdown.ClearOptions();
          numberDropdown.ClearOptions();
          fishDropdown.options.Add(new Dropdown.OptionData(){text = ScriptLocalization.Get("story/label/mission_fish")}); // ドロップダウンオプションセットアップ
          for(var j = 0; j < fishList.Count; j++){
            fishDropdown.options.Add(new Dropdown.OptionData(){text = ScriptLocalization.Get(fishList[j])});
          }
          // Adds 100 options, "0" to "99", so the selected index equals the count.
          for(int j = 0; j <= 99; j++){
            numberDropdown.options.Add(new Dropdown.OptionData(){text = j.ToString()});
          }
          fishDropdown.RefreshShownValue();
          numberDropdown.RefreshShownValue();
          // Both dropdowns go back to the label and count 0 after a rebuild.
          fishDropdown.value = numberDropdown.value = 0;
        }
      }
    }
    missionPresentDropdownInteractableFunction();
  }

  /// <summary>
  /// Cat keys come from the comma-separated localized string "info/cat_list", and each name is read
  /// from "cat_&lt;key&gt;/name". Option i matches key i-1.
  /// </summary>
  private void initMissionCatDropdownFunction(string panelName = ""){ // 猫ドロップダウンセットアップ
    int panelNumber = 0;
    if(panelName != string.Empty) panelNumber = int.Parse(panelName.Split("_"[0])[1]);
    missionCatDropdownKeyList = new List<string>();
    missionCatDropdownKeyList.AddRange(ScriptLocalization.Get("info/cat_list").Split(","[0]));
    Debug.Log(missionCatDropdownKeyList.Count);
    for(var i = 0; i < 3; i++){
      Button catButton = missionPresentPanelGameObject.transform.Find("window").Find("fish_" + i).Find("catButton").GetComponent<Button>();
      if(!catButton.interactable){ // ボタンが選択されてない（＝→猫のミッション設定パネル）
        if(i == panelNumber || panelName == string.Empty){ // 空のパネル 目指すパネルだけ
          Dropdown fishDropdown = missionPresentPanelGameObject.transform.Find("window").Find("fish_" + i).Find("fishDropdown").GetComponent<Dropdown>();
          // Only the cat dropdown is cleared here, so the number dropdown keeps its existing
          // options and only its value is reset.
          Dropdown numberDropdown = missionPresentPanelGameObject.transform.Find("window").Find("fish_" + i).Find("numberDropdown").GetComponent<Dropdown>();
          fishDropdown.ClearOptions();
          fishDropdown.options.Add(new Dropdown.OptionData(){text = ScriptLocalization.Get("story/label/mission_cat")}); // ドロップダウンオプションセットアップ
          for(var j = 0; j < missionCatDropdownKeyList.Count; j++){
            fishDropdown.options.Add(new Dropdown.OptionData(){text = ScriptLocalization.Get("cat_" + missionCatDropdownKeyList[j] + "/name")});
          }
          fishDropdown.RefreshShownValue();
          fishDropdown.value = numberDropdown.value = 0;
        }
      }
    }
    missionPresentDropdownInteractableFunction();
  }

  /// <summary>
  /// type picks what is filled. "character" fills the three tab dropdowns, "goods" fills the goods
  /// dropdown, and any other type fills a dropdown named "&lt;type&gt;Dropdown" on the matching
  /// panel. The first two branches append options without clearing them, while the last replaces
  /// the options with a new list.
  /// </summary>
  private void initDropdownFunction(string type = ""){
    if(type == "character"){ // キャラクターならタブパネルもセットアップ
      for(var i = 0; i < 3; i++){
        string chara = "a";
        if(i == 1)chara = "b";
        else if(i == 2) chara = "c";
        Dropdown characterDropdown = characterTabPanelGameObject.transform.Find("character_" + chara).GetComponent<Dropdown>();
        // The cat list is read again for each slot. The shared characterDropdownKeyList receives
        // one run of keys per slot.
        List<string> catKeyList = new List<string>();
        catKeyList.AddRange(ScriptLocalization.Get("info/cat_list").Split(","[0]));
        characterDropdown.options.Add(new Dropdown.OptionData(){text = ScriptLocalization.Get("story/label/character_" + chara)}); // ドロップダウンオプションセットアップ
        characterDropdown.options.Add(new Dropdown.OptionData(){text = ScriptLocalization.Get("story/character/empty")});
        for(var j = 0; j < catKeyList.Count; j++){
          // developBool lists every cat; otherwise only cats with an entry in
          // characterHeartDictionary are listed. Options start at index 2, after the label and
          // "empty".
          if(developBool || Singleton.characterHeartDictionary.ContainsKey(catKeyList[j])){
            characterDropdown.options.Add(new Dropdown.OptionData(){text = ScriptLocalization.Get("cat_" + catKeyList[j] + "/name")});
            characterDropdownKeyList.Add(catKeyList[j]);
          }
        }
        characterDropdown.RefreshShownValue();
      }
    }else if(type == "goods"){
      Dropdown goodsDropdown = characterInfoPanelGameObject.transform.Find("goodsDropdown").GetComponent<Dropdown>();
      List<string> goodsList = LocalizationManager.GetTermsList("shop_goods/name");
      goodsDropdown.options.Add(new Dropdown.OptionData(){text = ScriptLocalization.Get("story/label/" + type)}); // ドロップダウンオプションセットアップ
      goodsDropdown.options.Add(new Dropdown.OptionData(){text = ScriptLocalization.Get("story/goods/empty")});
      for(var j = 0; j < goodsList.Count; j++){
        string goodsKey = goodsList[j].Split("/"[0])[2];
        string str = ScriptLocalization.Get("shop_goods/param/" + goodsKey);
        Singleton.GoodsClass goodsClass = JsonUtility.FromJson<Singleton.GoodsClass>(str);
        // Each goods item adds one option per unit of capacity. With capacity 2, the options read
        // "Name:1" and "Name:2" with keys "K,0" and "K,1". With capacity 1 there is no suffix, and
        // with capacity 0 nothing is added.
        for(var k = 0; k < goodsClass.capacity; k++){
          if(goodsClass.capacity > 0){
            string goodsNumber = string.Empty;
            if(goodsClass.capacity > 1) goodsNumber = ":" + (k + 1);
            // Only owned goods are listed unless developBool is set, so option i matches
            // goodsDropdownKeyList index i-2.
            if(developBool || Singleton.goodsPositionDictionary.ContainsKey(goodsKey)){ // ベータまたはグッズを持っているなら
              goodsDropdown.options.Add(new Dropdown.OptionData(){text = ScriptLocalization.Get("shop_goods/name/" + goodsKey) + goodsNumber});
              goodsDropdownKeyList.Add(goodsKey + "," + k);
            }
          }
        }
      }
      goodsDropdown.RefreshShownValue();
    }else{ // 下半分をドロップダウンセットアップ
      Dropdown characterDropdown = characterInfoPanelGameObject.transform.Find("characterDropdown").GetComponent<Dropdown>();
      // Any type not named in this chain falls back to characterDropdown on the character info
      // panel. Except for "spreadsheet", dropdownKeyListDictionary must already hold a list for
      // type, or the key lookups below throw.
      if(type == "face" || type == "move" || type == "move_upper" || type == "fukidashi") characterDropdown = characterInfoPanelGameObject.transform.Find(type + "Dropdown").GetComponent<Dropdown>();
      else if(type == "rotate" || type == "still" || type == "effect" || type == "bgm" || type == "se") characterDropdown = commonInfoPanelGameObject.transform.Find(type + "Dropdown").GetComponent<Dropdown>();
      else if(type == "zoom" || type == "place" || type == "time" || type == "weather" || type == "season")characterDropdown = backgroundInfoPanelGameObject.transform.Find(type + "Dropdown").GetComponent<Dropdown>();
      else if(type == "size" || type == "color" || type == "tag") characterDropdown = textInfoPanelGameObject.transform.Find(type + "Dropdown").GetComponent<Dropdown>();
      else if(type == "spreadsheet") characterDropdown = menuButtonPanelGameObject.transform.Find("windowPanel").Find("window").Find("tool1Panel").Find(type + "Dropdown").GetComponent<Dropdown>();
      // The terms are fetched for every type but used only by the final branch. A term such as
      // "story/place/K" gives key K.
      List<string> termsList = LocalizationManager.GetTermsList("story/" + type); // キーを持つドロップダウンは複数項目を取得
      characterDropdown.options = new List<Dropdown.OptionData>();
      characterDropdown.options.Add(new Dropdown.OptionData(){text = ScriptLocalization.Get("story/label/" + type)}); // ドロップダウンオプションセットアップ、最初ラベルはoptions.0
      // Adds "realtime" and then the hours 0 to 23, so option 1 is "realtime" and option h+2 is
      // hour h. The keys are appended to the existing list, which is not cleared here.
      if(type == "time"){
        characterDropdown.options.Add(new Dropdown.OptionData(){text = ScriptLocalization.Get("story/time/realtime")});
        dropdownKeyListDictionary[type].Add("realtime");
        for(var j = 0; j < 24; j++){
          characterDropdown.options.Add(new Dropdown.OptionData(){text = j.ToString() + ScriptLocalization.Get("story/time/hour")});
          dropdownKeyListDictionary[type].Add(j.ToString());
        }
      }else if(type == "spreadsheet"){
        // Spreadsheet options come from the sheet names in developClass and add no keys.
        for(var j = 0; j < developClass.sheet.Count; j++){
          characterDropdown.options.Add(new Dropdown.OptionData(){text = developClass.sheet[j].name});
        }
      }else{
        for(var i = 0; i < termsList.Count; i++){
          characterDropdown.options.Add(new Dropdown.OptionData(){text = ScriptLocalization.Get(termsList[i])});
          dropdownKeyListDictionary[type].Add(termsList[i].Split("/"[0])[2]);
        }
      }
      characterDropdown.RefreshShownValue();
    }
  }
}
