/*
 * Manages page navigation for a story editor with two phases. Each phase's pages sit in
 * storyClass.talk_a or storyClass.talk_b, picked by a mode string, and nowPageInt indexes the
 * current page from 0 to maxPageInt. The next button first asks checkNextPageFunction whether the
 * page holds anything new; if not, it plays an error sound and shakes the button. Both button
 * callbacks clamp nowPageInt, then pass the change either to runEffectFunction (for two named
 * effects) or to changePageFunction. changePageFunction appends or inserts pages, then loads the
 * page's text, dropdown keys, audio and effect into the UI; other helpers build, retexture and
 * reset the character models.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using I2.Loc;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

using UnityStandardAssets.ImageEffects;



public partial class MakeScene : MonoBehaviour
{

	/// <summary>
	/// Returns true when moving past the current page should be allowed. In normal mode that means:
	/// any input field has text, page 0 differs from the hard-coded defaults, the last two stored
	/// pages differ, or the current page is not the last one. With lastFrame set and at least two
	/// pages, it instead compares only the last two pages and the last page's texts. Once any check
	/// sets the result to true, later checks never set it back to false.
	/// </summary>
	private bool checkNextPageFunction(string mode, bool lastFrame = false)
	{
		bool returnBool = false;
		// A mode other than the two phase names leaves this list empty. Then only the input-field
		// check and the final index check can return true.
		List<Singleton.PageClass> pageList = new List<Singleton.PageClass>();
		switch (mode)
		{
			case "talk_a":
				pageList = storyClass.talk_a;
				break;
			case "talk_b":
				pageList = storyClass.talk_b;
				break;
		}




		// With fewer than two pages, lastFrame mode has nothing to compare, so control falls
		// through to the normal-mode checks in the else branch.
		if (lastFrame && pageList.Count >= 2)//最終フレーム比較モード
		{
			if (pageList.Count >= 2)
			{



				//common_setting
				if (pageList[pageList.Count - 1].common_setting != null)
				{

					// Each settings group is compared only when the last page has that group. A
					// difference in any one field marks the page as changed.
					if (
						pageList[pageList.Count - 1].common_setting.zoom != pageList[pageList.Count - 2].common_setting.zoom ||
							pageList[pageList.Count - 1].common_setting.rotate != pageList[pageList.Count - 2].common_setting.rotate ||

						pageList[pageList.Count - 1].common_setting.still != pageList[pageList.Count - 2].common_setting.still ||

						pageList[pageList.Count - 1].common_setting.effect != pageList[pageList.Count - 2].common_setting.effect ||

						pageList[pageList.Count - 1].common_setting.bgm != pageList[pageList.Count - 2].common_setting.bgm ||

						pageList[pageList.Count - 1].common_setting.se != pageList[pageList.Count - 2].common_setting.se ||


						pageList[pageList.Count - 1].common_setting.place != pageList[pageList.Count - 2].common_setting.place ||

						pageList[pageList.Count - 1].common_setting.time != pageList[pageList.Count - 2].common_setting.time ||

						pageList[pageList.Count - 1].common_setting.weather != pageList[pageList.Count - 2].common_setting.weather ||

						pageList[pageList.Count - 1].common_setting.season != pageList[pageList.Count - 2].common_setting.season
					)
					{
						returnBool = true;
					}
				}


				//character_a_setting
				if (pageList[pageList.Count - 1].character_a_setting != null)
				{

					if (
						pageList[pageList.Count - 1].character_a_setting.character != pageList[pageList.Count - 2].character_a_setting.character ||

						pageList[pageList.Count - 1].character_a_setting.face != pageList[pageList.Count - 2].character_a_setting.face ||

						pageList[pageList.Count - 1].character_a_setting.move != pageList[pageList.Count - 2].character_a_setting.move ||

						pageList[pageList.Count - 1].character_a_setting.move_upper != pageList[pageList.Count - 2].character_a_setting.move_upper ||


						pageList[pageList.Count - 1].character_a_setting.fukidashi != pageList[pageList.Count - 2].character_a_setting.fukidashi ||

						pageList[pageList.Count - 1].character_a_setting.goods != pageList[pageList.Count - 2].character_a_setting.goods
					)
					{
						returnBool = true;
					}
				}


				//character_b_setting
				if (pageList[pageList.Count - 1].character_b_setting != null)
				{

					if (
						pageList[pageList.Count - 1].character_b_setting.character != pageList[pageList.Count - 2].character_b_setting.character ||

						pageList[pageList.Count - 1].character_b_setting.face != pageList[pageList.Count - 2].character_b_setting.face ||

						pageList[pageList.Count - 1].character_b_setting.move != pageList[pageList.Count - 2].character_b_setting.move ||

						pageList[pageList.Count - 1].character_b_setting.move_upper != pageList[pageList.Count - 2].character_b_setting.move_upper ||


						pageList[pageList.Count - 1].character_b_setting.fukidashi != pageList[pageList.Count - 2].character_b_setting.fukidashi ||

						pageList[pageList.Count - 1].character_b_setting.goods != pageList[pageList.Count - 2].character_b_setting.goods
					)
					{
						returnBool = true;
					}
				}


				//character_c_setting
				if (pageList[pageList.Count - 1].character_c_setting != null)
				{

					if (
						pageList[pageList.Count - 1].character_c_setting.character != pageList[pageList.Count - 2].character_c_setting.character ||

						pageList[pageList.Count - 1].character_c_setting.face != pageList[pageList.Count - 2].character_c_setting.face ||

						pageList[pageList.Count - 1].character_c_setting.move != pageList[pageList.Count - 2].character_c_setting.move ||

						pageList[pageList.Count - 1].character_c_setting.move_upper != pageList[pageList.Count - 2].character_c_setting.move_upper ||


						pageList[pageList.Count - 1].character_c_setting.fukidashi != pageList[pageList.Count - 2].character_c_setting.fukidashi ||

						pageList[pageList.Count - 1].character_c_setting.goods != pageList[pageList.Count - 2].character_c_setting.goods
					)
					{
						returnBool = true;
					}
				}

				//text
				if (
					!string.IsNullOrEmpty(pageList[pageList.Count - 1].character_a_text) ||
					!string.IsNullOrEmpty(pageList[pageList.Count - 1].character_b_text) ||
					!string.IsNullOrEmpty(pageList[pageList.Count - 1].character_c_text) ||
					!string.IsNullOrEmpty(pageList[pageList.Count - 1].player_text) ||
					!string.IsNullOrEmpty(pageList[pageList.Count - 1].full_text)
				)
				{
					// Any non-empty text on the last page also counts as a change, even when every
					// setting matches the page before it.
					returnBool = true;
				}

			}
		}
		else
		{

			//First check if there are any changes at all
			if (
				text0InputField.text != string.Empty ||
					text1InputField.text != string.Empty ||
					text2InputField.text != string.Empty ||
					textPlayerInputField.text != string.Empty ||
					textFullInputField.text != string.Empty)
			{
				// Text typed into any of the five fields on screen is enough by itself to allow
				// moving on.
				returnBool = true;
			}



			// Page 0 has no earlier page, so its settings are compared against fixed default keys
			// instead.
			if (nowPageInt == 0)
			{
				if (pageList.Count > 0)
				{

					//common_setting
					if (pageList[0].common_setting != null)
					{

						// Default keys for the first page are "default" for zoom, rotate and
						// place; "empty" for still and effect; an empty bgm; "stop" for se;
						// "realtime" for time and season; and "random" for weather. Any other
						// value counts as an edit.
						if (
							pageList[0].common_setting.zoom != "default" ||
								   pageList[0].common_setting.rotate != "default" ||

							   pageList[0].common_setting.still != "empty" ||

							   pageList[0].common_setting.effect != "empty" ||

							   pageList[0].common_setting.bgm != string.Empty ||

							   pageList[0].common_setting.se != "stop" ||


							   pageList[0].common_setting.place != "default" ||

							   pageList[0].common_setting.time != "realtime" ||

							   pageList[0].common_setting.weather != "random" ||

							   pageList[0].common_setting.season != "realtime"
						)
						{
							returnBool = true;
						}
					}



					//character_a_setting
					if (pageList[0].character_a_setting != null)
					{

						// Character groups on page 0 count as edited when any field is a non-empty
						// string.
						if (
							pageList[0].character_a_setting.character != string.Empty ||

							pageList[0].character_a_setting.face != string.Empty ||

							pageList[0].character_a_setting.move != string.Empty ||

							pageList[0].character_a_setting.move_upper != string.Empty ||


							 pageList[0].character_a_setting.fukidashi != string.Empty ||

							   pageList[0].character_a_setting.goods != string.Empty
						)
						{
							returnBool = true;
						}
					}


					//character_b_setting
					if (pageList[0].character_b_setting != null)
					{

						if (
							pageList[0].character_b_setting.character != string.Empty ||

							pageList[0].character_b_setting.face != string.Empty ||

							pageList[0].character_b_setting.move != string.Empty ||

							pageList[0].character_b_setting.move_upper != string.Empty ||


							 pageList[0].character_b_setting.fukidashi != string.Empty ||

							   pageList[0].character_b_setting.goods != string.Empty
						)
						{
							returnBool = true;
						}
					}



					//character_c_setting
					if (pageList[0].character_c_setting != null)
					{

						if (
							 pageList[0].character_c_setting.character != string.Empty ||

							 pageList[0].character_c_setting.face != string.Empty ||

							 pageList[0].character_c_setting.move != string.Empty ||

							 pageList[0].character_c_setting.move_upper != string.Empty ||


							  pageList[0].character_c_setting.fukidashi != string.Empty ||

								pageList[0].character_c_setting.goods != string.Empty
						)
						{
							returnBool = true;
						}
					}
				}
			}
			else
			{

				//common_setting
				if (pageList.Count >= 2)
				{
					// For pages after the first, the last two entries in the list are compared,
					// not nowPageInt and the page before it, so this only reflects the current
					// page when it is the last page.
					if (pageList[pageList.Count - 1].common_setting != null)
					{

						if (
							pageList[pageList.Count - 1].common_setting.zoom != pageList[pageList.Count - 2].common_setting.zoom ||
								pageList[pageList.Count - 1].common_setting.rotate != pageList[pageList.Count - 2].common_setting.rotate ||

							pageList[pageList.Count - 1].common_setting.still != pageList[pageList.Count - 2].common_setting.still ||

							pageList[pageList.Count - 1].common_setting.effect != pageList[pageList.Count - 2].common_setting.effect ||

							pageList[pageList.Count - 1].common_setting.bgm != pageList[pageList.Count - 2].common_setting.bgm ||

							pageList[pageList.Count - 1].common_setting.se != pageList[pageList.Count - 2].common_setting.se ||


							pageList[pageList.Count - 1].common_setting.place != pageList[pageList.Count - 2].common_setting.place ||

						   pageList[pageList.Count - 1].common_setting.time != pageList[pageList.Count - 2].common_setting.time ||

						   pageList[pageList.Count - 1].common_setting.weather != pageList[pageList.Count - 2].common_setting.weather ||

						   pageList[pageList.Count - 1].common_setting.season != pageList[pageList.Count - 2].common_setting.season
						)
						{
							returnBool = true;
						}
					}



					//character_a_setting
					if (pageList[pageList.Count - 1].character_a_setting != null)
					{

						if (
							pageList[pageList.Count - 1].character_a_setting.character != pageList[pageList.Count - 2].character_a_setting.character ||

							pageList[pageList.Count - 1].character_a_setting.face != pageList[pageList.Count - 2].character_a_setting.face ||

							pageList[pageList.Count - 1].character_a_setting.move != pageList[pageList.Count - 2].character_a_setting.move ||

							pageList[pageList.Count - 1].character_a_setting.move_upper != pageList[pageList.Count - 2].character_a_setting.move_upper ||


							pageList[pageList.Count - 1].character_a_setting.fukidashi != pageList[pageList.Count - 2].character_a_setting.fukidashi ||

							pageList[pageList.Count - 1].character_a_setting.goods != pageList[pageList.Count - 2].character_a_setting.goods
						)
						{
							returnBool = true;
						}
					}


					//character_b_setting
					if (pageList[pageList.Count - 1].character_b_setting != null)
					{

						if (
							pageList[pageList.Count - 1].character_b_setting.character != pageList[pageList.Count - 2].character_b_setting.character ||

							pageList[pageList.Count - 1].character_b_setting.face != pageList[pageList.Count - 2].character_b_setting.face ||

							pageList[pageList.Count - 1].character_b_setting.move != pageList[pageList.Count - 2].character_b_setting.move ||

							pageList[pageList.Count - 1].character_b_setting.move_upper != pageList[pageList.Count - 2].character_b_setting.move_upper ||


							pageList[pageList.Count - 1].character_b_setting.fukidashi != pageList[pageList.Count - 2].character_b_setting.fukidashi ||

							pageList[pageList.Count - 1].character_b_setting.goods != pageList[pageList.Count - 2].character_b_setting.goods
						)
						{
							returnBool = true;
						}
					}


					//character_c_setting
					if (pageList[pageList.Count - 1].character_c_setting != null)
					{

						if (
							pageList[pageList.Count - 1].character_c_setting.character != pageList[pageList.Count - 2].character_c_setting.character ||

							pageList[pageList.Count - 1].character_c_setting.face != pageList[pageList.Count - 2].character_c_setting.face ||

							pageList[pageList.Count - 1].character_c_setting.move != pageList[pageList.Count - 2].character_c_setting.move ||

							pageList[pageList.Count - 1].character_c_setting.move_upper != pageList[pageList.Count - 2].character_c_setting.move_upper ||


							pageList[pageList.Count - 1].character_c_setting.fukidashi != pageList[pageList.Count - 2].character_c_setting.fukidashi ||

							pageList[pageList.Count - 1].character_c_setting.goods != pageList[pageList.Count - 2].character_c_setting.goods
						)
						{
							returnBool = true;
						}
					}
				}

			}


			// If the current page is not the last one, moving forward reaches an existing page and
			// is always allowed. Example: Count 4, nowPageInt 1 gives 3 != 1, so true. An empty
			// list at page 0 gives -1 != 0, also true.
			if (pageList.Count - 1 != nowPageInt)
			{
				returnBool = true;
			}
		}



		return returnBool;
	}



	/// <summary>
	/// Moves forward one page, but only if checkNextPageFunction reports a change for the current
	/// phase. This stops the user from stacking empty, unchanged pages.
	/// </summary>
	public void nextPageButtonCallback()
	{

		//一つ前のフレームが未編集なら弾く
		if (checkNextPageFunction(nowPhaseString) == true)
		{

			AudioManager.Instance.PlaySE("click_1");

			// nowPageInt is increased before the page lookup below, so the effect check reads the
			// destination page and not the page being left.
			nowPageInt++;

			// Clamped so nowPageInt never passes maxPageInt. For example, with maxPageInt 2 a
			// press on page 2 stays on page 2.
			if (nowPageInt > maxPageInt)
			{
				nowPageInt = maxPageInt;
			}

			// If no page object is available, changePageFunction still runs. It appends a page
			// whenever the list is shorter than nowPageInt + 1.
			if (getNowPageClassFunction() != null)
			{

				Singleton.PageClass pageClass = getNowPageClassFunction();



				if (pageClass.common_setting != null)
				{
					// For these two effect keys the page change is handed to runEffectFunction
					// along with the direction, instead of being done here.
					if (pageClass.common_setting.effect == "black_out_in" || pageClass.common_setting.effect == "white_out_in")
					{

						runEffectFunction(pageClass.common_setting.effect, "next");
					}
					else
					{
						changePageFunction("next");
					}

				}
				else
				{
					changePageFunction("next");
				}
			}
			else
			{
				changePageFunction("next");
			}
		}
		else
		{
			AudioManager.Instance.PlaySE("bad");
			// Four chained x-scale tweens, each lasting 0.1s and starting 0.1s apart, pulse the
			// button to 1.1 and back twice over 0.4s as a rejection cue.
			iTween.ScaleTo(nextPageButtonGameObject, iTween.Hash("x", 1.1f, "easeType", "easeOutQuad", "delay", 0.0f, "time", 0.1f, "isLocal", true));
			iTween.ScaleTo(nextPageButtonGameObject, iTween.Hash("x", 1, "easeType", "easeOutQuad", "delay", 0.1f, "time", 0.1f, "isLocal", true));
			iTween.ScaleTo(nextPageButtonGameObject, iTween.Hash("x", 1.1f, "easeType", "easeOutQuad", "delay", 0.2f, "time", 0.1f, "isLocal", true));
			iTween.ScaleTo(nextPageButtonGameObject, iTween.Hash("x", 1, "easeType", "easeOutQuad", "delay", 0.3f, "time", 0.1f, "isLocal", true));
		}

	}


	/// <summary>
	/// Moving back is never refused: nowPageInt drops by one, is clamped at 0, and is then routed
	/// like the next button, using "prev" as the direction.
	/// </summary>
	public void prevPageButtonCallback()
	{
		AudioManager.Instance.PlaySE("click_1");



		nowPageInt--;

		if (nowPageInt < 0)
		{
			nowPageInt = 0;
		}


		// As in the next callback, the effect key of the destination page decides whether
		// runEffectFunction or changePageFunction performs the change.
		if (getNowPageClassFunction() != null)
		{

			Singleton.PageClass pageClass = getNowPageClassFunction();

			if (pageClass.common_setting != null)
			{
				if (pageClass.common_setting.effect == "black_out_in" || pageClass.common_setting.effect == "white_out_in")
				{

					runEffectFunction(pageClass.common_setting.effect, "prev");
				}
				else
				{
					changePageFunction("prev");
				}

			}
			else
			{
				changePageFunction("prev");
			}

		}
		else
		{
			changePageFunction("prev");
		}


	}


	/// <summary>
	/// Loads the page at nowPageInt into the UI. The mode is "next", "prev", "setting", "addFrame"
	/// or empty. It controls whether a missing page is appended, whether a page is inserted, and
	/// whether empty keys reset their dropdowns.
	/// </summary>
	private void changePageFunction(string mode = "")
	{

		// Button states follow the position. Page 0 disables prev, and also disables next when
		// maxPageInt is 0. The last page disables next. Any middle page enables both. Example:
		// maxPageInt 3 and nowPageInt 3 gives next off and prev on.
		if (nowPageInt == 0)
		{

			if (nowPageInt == maxPageInt)
			{
				nextPageButtonGameObject.GetComponent<Button>().interactable = false;
			}
			else
			{
				nextPageButtonGameObject.GetComponent<Button>().interactable = true;
			}

			prevPageButtonGameObject.GetComponent<Button>().interactable = false;


		}
		else if (nowPageInt == maxPageInt)
		{
			nextPageButtonGameObject.GetComponent<Button>().interactable = false;
			prevPageButtonGameObject.GetComponent<Button>().interactable = true;
		}
		else
		{
			nextPageButtonGameObject.GetComponent<Button>().interactable = true;
			prevPageButtonGameObject.GetComponent<Button>().interactable = true;
		}




		List<Singleton.PageClass> pageList = new List<Singleton.PageClass>();
		switch (nowPhaseString)
		{
			case "talk_a":
				pageList = storyClass.talk_a;
				break;
			case "talk_b":
				pageList = storyClass.talk_b;
				break;
		}

		// In "setting" mode no page is appended, except on page 0.
		if (mode != "setting" || nowPageInt == 0)
		{
			// Only one page is appended per call. Example: Count 2 and nowPageInt 2 appends a
			// third page at index 2.
			if (pageList.Count <= nowPageInt)
			{
				Singleton.PageClass pageClass = new Singleton.PageClass();

				// A new later page starts with Clone copies of the previous last page's four
				// settings groups. Its texts keep whatever a fresh PageClass holds.
				if (nowPageInt > 0)
				{
					if (pageList[pageList.Count - 1].common_setting != null)
					{
						pageClass.common_setting = pageList[pageList.Count - 1].common_setting.Clone();
					}

					if (pageList[pageList.Count - 1].character_a_setting != null)
					{
						pageClass.character_a_setting = pageList[pageList.Count - 1].character_a_setting.Clone();
					}

					if (pageList[pageList.Count - 1].character_b_setting != null)
					{
						pageClass.character_b_setting = pageList[pageList.Count - 1].character_b_setting.Clone();
					}

					if (pageList[pageList.Count - 1].character_c_setting != null)
					{
						pageClass.character_c_setting = pageList[pageList.Count - 1].character_c_setting.Clone();
					}
				}
				else
				{
					// A new first page gets only a fresh CommonClass; its character groups keep
					// whatever a fresh PageClass holds.
					pageClass.common_setting = new Singleton.CommonClass();
				}

				pageList.Add(pageClass);

			}
		}
		// Inserts a page right after the current one and moves onto it. The inserted page starts
		// as a copy of the current page's settings.
		if (mode == "addFrame")
		{
			Singleton.PageClass pageClass = new Singleton.PageClass();

			// The inserted page copies the current page's settings when the current page exists;
			// otherwise it stays a bare PageClass.
			if (pageList.Count > nowPageInt)
			{
				if (pageList[nowPageInt].common_setting != null)
				{
					pageClass.common_setting = pageList[nowPageInt].common_setting.Clone();
				}

				if (pageList[nowPageInt].character_a_setting != null)
				{
					pageClass.character_a_setting = pageList[nowPageInt].character_a_setting.Clone();
				}

				if (pageList[nowPageInt].character_b_setting != null)
				{
					pageClass.character_b_setting = pageList[nowPageInt].character_b_setting.Clone();
				}

				if (pageList[nowPageInt].character_c_setting != null)
				{
					pageClass.character_c_setting = pageList[nowPageInt].character_c_setting.Clone();
				}
			}

			// The page is inserted directly after the current one and becomes current. For
			// example, at nowPageInt 1 it goes to index 2 and nowPageInt becomes 2; pages after it
			// move up by one.
			pageList.Insert(nowPageInt + 1, pageClass);
			nowPageInt++;
		}





		// Character models are initialised first. The page object fetched next then drives the
		// texts, dropdowns, audio and effect.
		initCharacterModelFunction();

		// The five text slots are filled in a fixed order. The character-tab choice further down
		// reads these same input fields, so it must run after them.
		Singleton.PageClass pageClass2 = getNowPageClassFunction();

		//text		
		changePageSetTextFunction(pageClass2.character_a_text, text0InputField, pageClass2.character_a_text_setting);
		changePageSetTextFunction(pageClass2.character_b_text, text1InputField, pageClass2.character_b_text_setting);
		changePageSetTextFunction(pageClass2.character_c_text, text2InputField, pageClass2.character_c_text_setting);
		changePageSetTextFunction(pageClass2.player_text, textPlayerInputField, pageClass2.player_text_setting);
		changePageSetTextFunction(pageClass2.full_text, textFullInputField, pageClass2.full_text_setting);

		//common_setting
		if (pageClass2.common_setting != null)
		{

			// Each common key is shown by selecting its position in the matching key list. An
			// empty or null key resets the dropdown to 0, except in "next" mode, where the
			// dropdown keeps its current selection.
			if (pageClass2.common_setting.still != null && pageClass2.common_setting.still != string.Empty)
			{
				// Assigning Dropdown.value raises the dropdown's onValueChanged event when the
				// value changes, so any listeners on these dropdowns run during the page change.
				commonInfoPanelGameObject.transform.Find("stillDropdown").GetComponent<Dropdown>().value = stillDropdownKeyList.IndexOf(pageClass2.common_setting.still);
			}
			else
			{
				if (mode != "next")
				{
					commonInfoPanelGameObject.transform.Find("stillDropdown").GetComponent<Dropdown>().value = 0;
				}

			}

			if (pageClass2.common_setting.effect != null && pageClass2.common_setting.effect != string.Empty)
			{
				commonInfoPanelGameObject.transform.Find("effectDropdown").GetComponent<Dropdown>().value = effectDropdownKeyList.IndexOf(pageClass2.common_setting.effect);
			}
			else
			{
				if (mode != "next")
				{
					commonInfoPanelGameObject.transform.Find("effectDropdown").GetComponent<Dropdown>().value = 0;
				}
			}


			if (pageClass2.common_setting.bgm != null && pageClass2.common_setting.bgm != string.Empty)
			{
				commonInfoPanelGameObject.transform.Find("bgmDropdown").GetComponent<Dropdown>().value = bgmDropdownKeyList.IndexOf(pageClass2.common_setting.bgm);
			}
			else
			{
				if (mode != "next")
				{
					commonInfoPanelGameObject.transform.Find("bgmDropdown").GetComponent<Dropdown>().value = 0;
				}
			}

			if (pageClass2.common_setting.se != null && pageClass2.common_setting.se != string.Empty)
			{
				commonInfoPanelGameObject.transform.Find("seDropdown").GetComponent<Dropdown>().value = seDropdownKeyList.IndexOf(pageClass2.common_setting.se);
			}
			else
			{
				if (mode != "next")
				{
					commonInfoPanelGameObject.transform.Find("seDropdown").GetComponent<Dropdown>().value = 0;
				}
			}


			//CAMERA 
			//rotate
			if (pageClass2.common_setting.rotate != null && pageClass2.common_setting.rotate != string.Empty)
			{

				commonInfoPanelGameObject.transform.Find("rotateDropdown").GetComponent<Dropdown>().value = rotateDropdownKeyList.IndexOf(pageClass2.common_setting.rotate);
			}
			else
			{
				if (mode != "next")
				{
					commonInfoPanelGameObject.transform.Find("rotateDropdown").GetComponent<Dropdown>().value = 0;
				}
			}


			//BACKGROUND
			//place
			if (pageClass2.common_setting.place != null && pageClass2.common_setting.place != string.Empty)
			{


				// Place, time, weather, season and zoom are read from the background panel. Still,
				// effect, bgm, se and rotate are read from the common panel.
				backgroundInfoPanelGameObject.transform.Find("placeDropdown").GetComponent<Dropdown>().value = placeDropdownKeyList.IndexOf(pageClass2.common_setting.place);
			}
			else
			{
				if (mode != "next")
				{
					backgroundInfoPanelGameObject.transform.Find("placeDropdown").GetComponent<Dropdown>().value = 0;
				}
			}

			//time
			if (pageClass2.common_setting.time != null && pageClass2.common_setting.time != string.Empty)
			{


				backgroundInfoPanelGameObject.transform.Find("timeDropdown").GetComponent<Dropdown>().value = timeDropdownKeyList.IndexOf(pageClass2.common_setting.time);
			}
			else
			{
				if (mode != "next")
				{
					backgroundInfoPanelGameObject.transform.Find("timeDropdown").GetComponent<Dropdown>().value = 0;
				}
			}

			//weather
			if (pageClass2.common_setting.weather != null && pageClass2.common_setting.weather != string.Empty)
			{


				backgroundInfoPanelGameObject.transform.Find("weatherDropdown").GetComponent<Dropdown>().value = weatherDropdownKeyList.IndexOf(pageClass2.common_setting.weather);
			}
			else
			{
				if (mode != "next")
				{
					backgroundInfoPanelGameObject.transform.Find("weatherDropdown").GetComponent<Dropdown>().value = 0;
				}
			}

			//season
			if (pageClass2.common_setting.season != null && pageClass2.common_setting.season != string.Empty)
			{

				backgroundInfoPanelGameObject.transform.Find("seasonDropdown").GetComponent<Dropdown>().value = seasonDropdownKeyList.IndexOf(pageClass2.common_setting.season);
			}
			else
			{
				if (mode != "next")
				{
					backgroundInfoPanelGameObject.transform.Find("seasonDropdown").GetComponent<Dropdown>().value = 0;
				}
			}

			//zoom
			if (pageClass2.common_setting.zoom != null && pageClass2.common_setting.zoom != string.Empty)
			{

				backgroundInfoPanelGameObject.transform.Find("zoomDropdown").GetComponent<Dropdown>().value = zoomDropdownKeyList.IndexOf(pageClass2.common_setting.zoom);
			}
			else
			{
				if (mode != "next")
				{
					backgroundInfoPanelGameObject.transform.Find("zoomDropdown").GetComponent<Dropdown>().value = 0;
				}
			}


			//BGM 
			if (pageClass2.common_setting.bgm == "stop")
			{
				AudioManager.Instance.StopBGM();
			}
			else
			{
				// The BGM is stopped only for "stop". Any other key, including an empty one, is
				// passed to PlayBGM.
				AudioManager.Instance.PlayBGM(pageClass2.common_setting.bgm);
			}

			//SE 
			if (pageClass2.common_setting.se == "stop" || pageClass2.common_setting.se == string.Empty)
			{
				// SE is stopped for "stop" or an empty key. Unlike BGM, an empty SE key is never
				// passed to the player.
				AudioManager.Instance.StopSE();
			}
			else
			{
				AudioManager.Instance.PlaySE(pageClass2.common_setting.se);
			}


			// The page's own effect runs here with no direction argument, separately from the
			// direction-carrying call made by the button callbacks.
			runEffectFunction(pageClass2.common_setting.effect);

		
		}



        // The first input field with text selects the character tab, in the order a, b, c, player,
        // full. If all are empty, the tab falls back to "character_a". Example: only the player
        // field has text, so "player" is chosen.
        string characterKeyString = "character_a";

		if (text0InputField.text != string.Empty)
		{
			characterKeyString = "character_a";

		}
		else if (text1InputField.text != string.Empty)
		{
			characterKeyString = "character_b";

		}
		else if (text2InputField.text != string.Empty)
		{
			characterKeyString = "character_c";

		}
		else if (textPlayerInputField.text != string.Empty)
		{
			characterKeyString = "player";
		}
		else if (textFullInputField.text != string.Empty)
		{
			characterKeyString = "full";
		}


		changeCharacterTabFunction(characterKeyString);


		changeSunFunction();



		// Page numbers are shown counting from 1. For example, nowPageInt 0 and maxPageInt 2
		// display "1/3".
		pageText.text = (nowPageInt + 1) + "/" + (maxPageInt + 1);

		// Each of the three character panels is initialised twice, first with true and then with
		// false, after every page change.
		initFukidashiGraphicFunction(characterTextPanelGameObject.transform.Find("character_a").gameObject, true);
		initFukidashiGraphicFunction(characterTextPanelGameObject.transform.Find("character_b").gameObject, true);
		initFukidashiGraphicFunction(characterTextPanelGameObject.transform.Find("character_c").gameObject, true);


		initFukidashiGraphicFunction(characterTextPanelGameObject.transform.Find("character_a").gameObject, false);
		initFukidashiGraphicFunction(characterTextPanelGameObject.transform.Find("character_b").gameObject, false);
		initFukidashiGraphicFunction(characterTextPanelGameObject.transform.Find("character_c").gameObject, false);

	}





	/// <summary>
	/// Writes one page text into an input field and styles the field's child "Text" component from
	/// the TextClass settings, falling back to default styling when there are none.
	/// </summary>
	private void changePageSetTextFunction(string script, UnityEngine.UI.InputField tf, Singleton.TextClass tc)
	{

		// Only fields whose parent object's name contains "character_" get the pop-in animation
		// and the fixed size; the player and full-text fields are not touched here.
		if (tf.transform.parent.name.IndexOf("character_") > -1)
		{

			// The parent is scaled to zero, then tweened back to full size over 0.2s with
			// easeOutBack, so the panel pops in on every page change.
			tf.transform.parent.localScale = new Vector3(0.0f, 0.0f, 0.0f);

			iTween.ScaleTo(tf.transform.parent.gameObject, iTween.Hash("x", 1.0f, "y", 1.0f, "z", 1.0f, "easeType", "easeOutBack", "delay", 0.0f, "time", 0.2f, "isLocal", true));



			// The panel size is reset to 330 by 50 on each load, whatever size it had before.
			tf.transform.parent.GetComponent<RectTransform>().sizeDelta = new Vector2(330, 50);

		}

		tf.text = script;


		Text UITextT = tf.transform.Find("Text").GetComponent<Text>();

		// A null TextClass skips all the settings below and applies defaultFontStyleFunction
		// instead.
		if (tc != null)
		{
			if (tc.bold && tc.italic)
			{
				UITextT.fontStyle = FontStyle.BoldAndItalic;
			}
			else if (tc.bold)
			{
				UITextT.fontStyle = FontStyle.Bold;
			}
			else if (tc.italic)
			{
				UITextT.fontStyle = FontStyle.Italic;
			}
			else
			{
				UITextT.fontStyle = FontStyle.Normal;
			}


			// A size of 0 means the default size. Any other value is used as it is.
			if (tc.size == 0)
			{
				UITextT.fontSize = defaultFontSizeInt;
			}
			else
			{
				UITextT.fontSize = tc.size;
			}


			string colorHexString = tc.color;
			// An empty colour string falls back to defaultFontColorString before parsing.
			if (colorHexString == string.Empty)
			{
				colorHexString = defaultFontColorString;
			}


			Color convertColor = new Color();
			if (ColorUtility.TryParseHtmlString(colorHexString, out convertColor))
			{
				UITextT.color = convertColor;
			}
			else
			{
				// If parsing the colour string fails, the text gets a fixed opaque grey with all
				// three channels at 0.4666667.
				UITextT.color = new Color(0.4666667f, 0.4666667f, 0.4666667f);
			}

		}
		else
		{
			defaultFontStyleFunction(UITextT);
		}

	}



	//キャラクターの衣装をアサインする
	private void addCharacterSingleModelFunction(int id, string key)
	{





		// hitBool marks that the slot's current model can stay or is already empty. sameMotionBool
		// marks that no new model should be built.
		bool hitBool = false;
		bool sameMotionBool = false;


		//2回コールされることがたまにあるが原因が分からないので
		if (id == 0)
		{


			// The slot is chosen by id: 0, 1 and 2 map to characterA, characterB and characterC.
			if (characterAGameObject == null)
			{
				hitBool = true;
			}
			else
			{
				// The existing model is kept only when its object name equals the key. This works
				// because each newly built model is renamed to its key further down.
				if (key == characterAGameObject.name)
				{
					hitBool = true;
					sameMotionBool = true;
				}
			}

			// Any other existing model is destroyed and its slot reference is cleared right away,
			// even though Unity's Destroy takes effect later.
			if (hitBool == false)
			{
				Destroy(characterAGameObject);
				characterAGameObject = null;
			}

		}
		else if (id == 1)
		{

			if (characterBGameObject == null)
			{
				hitBool = true;
			}
			else
			{
				if (key == characterBGameObject.name)
				{
					hitBool = true;
					sameMotionBool = true;
				}
			}

			if (hitBool == false)
			{
				Destroy(characterBGameObject);
				characterBGameObject = null;

			}
		}
		else if (id == 2)
		{

			if (characterCGameObject == null)
			{
				hitBool = true;
			}
			else
			{
				if (key == characterCGameObject.name)
				{
					hitBool = true;
					sameMotionBool = true;
				}
			}

			if (hitBool == false)
			{
				Destroy(characterCGameObject);
				characterCGameObject = null;

			}
		}

		// The key "empty" builds nothing. Together with the destroy above, this clears the slot.
		// Example: slot holds "k1". Key "k1" keeps it, key "k2" replaces it, and key "empty"
		// leaves the slot null.
		if (key == "empty")
		{
			sameMotionBool = true;
		}


		if (sameMotionBool == false)//キャラクターの設定がかわっているので再生成
		{


			// The model path comes from the localization term "cat_<key>/model". When that term
			// resolves to empty or null, the path falls back to "custom/<key>".
			string keyString = I2.Loc.ScriptLocalization.Get("cat_" + key + "/model");

			//custom cat
			if (keyString == string.Empty || keyString == null)
			{
				keyString = "custom/" + key;
			}


			// The model is loaded from Resources under "Prefabs/cat/". For a key "k1" without a
			// term, that gives "Prefabs/cat/custom/k1".
			GameObject partnerAPrefabs = Instantiate(Resources.Load("Prefabs/cat/" + keyString)) as GameObject;
			partnerAPrefabs.transform.localScale = new Vector3(1, 1, 1);
			// Naming the model after its key is what lets the next call recognise it and skip
			// rebuilding it.
			partnerAPrefabs.name = key;
			partnerAPrefabs.transform.parent = characterPanelGameObject.transform;
			partnerAPrefabs.transform.localPosition = new Vector3(0, 0, 0);

			if (id == 0)
			{
				characterAGameObject = partnerAPrefabs;
			}
			else if (id == 1)
			{
				characterBGameObject = partnerAPrefabs;
			}
			else if (id == 2)
			{
				characterCGameObject = partnerAPrefabs;
			}


			//テクスチャ差し替え
			changeCharacterTextureFunction(partnerAPrefabs, key);


			//プロップを登録しとく
			Transform primaryTransform = partnerAPrefabs.transform.Find("metarig").Find("hips").Find("spine").Find("chest").Find("shoulder_R").Find("upper_arm_R").Find("forearm_R").Find("hand_R");




			// A "props" object is attached to the right-hand bone at zero offset and rotation.
			// initCharacterMoveCancelFunction later looks it up along this same bone path under
			// that name.
			GameObject tempGameObject = Instantiate(Resources.Load("Prefabs/props/props")) as GameObject;
			tempGameObject.name = "props";
			tempGameObject.transform.parent = primaryTransform;
			tempGameObject.transform.localScale = new Vector3(1, 1, 1);
			tempGameObject.transform.localPosition = new Vector3(0, 0, 0);
			tempGameObject.transform.localEulerAngles = new Vector3(0, 0, 0);


		}


	}


	//テクスチャ差し替え
	private void changeCharacterTextureFunction(GameObject mainPrefab, string key = "", string texture = "default")
	{
		// An empty texture name means "default". For example, key "k1" with texture "" loads the
		// face texture from "Textures/cat/k1/face_default".
		string textureString = texture;

		if (textureString == string.Empty)
		{
			textureString = "default";
		}

		// Only the direct children of the model are scanned for renderers; deeper descendants are
		// not retextured.
		foreach (Transform c1 in mainPrefab.transform)
		{
			if (c1.gameObject.GetComponent<Renderer>() != null)
			{
				//本来なら容量的にあまり良くないからなるべく避けた方がいいけど...JSON展開して持った方が速度的にいいんかな...
				Material[] p = c1.gameObject.GetComponent<Renderer>().materials;


				// Renderer.materials gives the renderer its own material instances, so the texture
				// swaps here affect only this model.
				for (int i = 0; i < p.Length; i++)
				{



					// "body" is checked before "face", so a material whose name contains both gets
					// the body texture. Each matched material is renamed to its bare keyword.
					if (p[i].name.IndexOf("body") != -1)
					{

						p[i].name = "body";
						p[i].mainTexture = Resources.Load("Textures/cat/" + key + "/body") as Texture;
					}
					else if (p[i].name.IndexOf("face") != -1)
					{
						p[i].name = "face";
						// Face textures are chosen by the texture variant. The body texture only
						// depends on the key.
						p[i].mainTexture = Resources.Load("Textures/cat/" + key + "/face_" + textureString) as Texture;


					}
				}
			}
		}



	}

	//キャラクターモデルの移動状況のリセット
	private void initCharacterMoveCancelFunction()
	{
		// Resets animator bools on the character models that exist, then re-applies the props for
		// every move in the three move lists. Nothing happens when all three slots are empty.
		if (characterAGameObject != null || characterBGameObject != null || characterCGameObject != null)
		{

			AnimatorControllerParameter[] animParams;


			// Animator parameters come from the first model present, in the order A, B, C. The
			// resulting names are then used for all three models.
			if (characterAGameObject != null)
			{
				animParams = characterAGameObject.GetComponent<Animator>().parameters;

				Transform props = characterAGameObject.transform.Find("metarig").Find("hips").Find("spine").Find("chest").Find("shoulder_R").Find("upper_arm_R").Find("forearm_R").Find("hand_R").Find("props");


				foreach (Transform c1 in props)
				{
				}
			}
			else if (characterBGameObject != null)
			{
				animParams = characterBGameObject.GetComponent<Animator>().parameters;


				Transform props = characterBGameObject.transform.Find("metarig").Find("hips").Find("spine").Find("chest").Find("shoulder_R").Find("upper_arm_R").Find("forearm_R").Find("hand_R").Find("props");


				foreach (Transform c1 in props)
				{
				}
			}
			else
			{
				animParams = characterCGameObject.GetComponent<Animator>().parameters;
				Transform props = characterCGameObject.transform.Find("metarig").Find("hips").Find("spine").Find("chest").Find("shoulder_R").Find("upper_arm_R").Find("forearm_R").Find("hand_R").Find("props");


				foreach (Transform c1 in props)
				{
				}
			}




			List<string> animParamList = new List<string>();

			for (int i = 0; i < animParams.Length; i++)
			{
				animParamList.Add(animParams[i].name);
			}


			// A model is reset only when it exists and its move list is non-empty. Every bool not
			// in that list is set to false. Example: moves ["walk"] with parameters walk, sit and
			// wave sets sit and wave to false and leaves walk alone.
			for (int i = 0; i < animParams.Length; i++)
			{

				if (characterAGameObject != null && charaAMoveList.Count > 0 && !charaAMoveList.Contains(animParams[i].name))
				{
					characterAGameObject.GetComponent<Animator>().SetBool(animParams[i].name, false);
				}

				if (characterBGameObject != null && charaBMoveList.Count > 0 && !charaBMoveList.Contains(animParams[i].name))
				{
					characterBGameObject.GetComponent<Animator>().SetBool(animParams[i].name, false);
				}

				if (characterCGameObject != null && charaCMoveList.Count > 0 && !charaCMoveList.Contains(animParams[i].name))
				{
					characterCGameObject.GetComponent<Animator>().SetBool(animParams[i].name, false);
				}
			}


			// After the reset, initCharacterPropsFunction runs once for each move in each list,
			// tagged "a", "b" or "c" and passed that slot's model.
			for (int i = 0; i < charaAMoveList.Count; i++)
			{
				initCharacterPropsFunction("a", characterAGameObject, charaAMoveList[i]);

			}
			for (int i = 0; i < charaBMoveList.Count; i++)
			{
				initCharacterPropsFunction("b", characterBGameObject, charaBMoveList[i]);
			}
			for (int i = 0; i < charaCMoveList.Count; i++)
			{

				initCharacterPropsFunction("c", characterCGameObject, charaCMoveList[i]);
			}


		}

	}




}
