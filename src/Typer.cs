/*
 * Shows a string on the attached UI Text one character at a time, after a start delay; StartTyping
 * sets the string and restarts this, and TypeOff erases it the same way.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Text))]
public class Typer : MonoBehaviour
{

    public Text textComp;
    public float startDelay, typeDelay = 0.01f;
    public string text = "Replaceaaaaaaaaaaaaaaaaaaaaaabbbbbbbbbbbaaaab";

    void Start()
    {

    }

    void Update()
    {

    }

    public void StartTyping(string str)
    {
        // Text written with ¥n as a line-break marker gets real newlines before typing.
        text = str.Replace("¥n", "\n");
        // A typing still running stops, so only one writes the label.
        StopAllCoroutines();
        StartCoroutine("TypeIn");
    }

    public IEnumerator TypeIn()
    {
        float time = 0;
        while (time < startDelay)
        {
            // Counts the time of each rendered frame, so the delay is in seconds.
            time += Time.deltaTime;
            yield return new WaitForEndOfFrame();
        }

        // Runs to Length inclusive, so the label goes from empty to the full string: a 3-letter
        // text shows 0, 1, 2, then 3 characters.
        for (int i = 0; i < text.Length + 1; i++)
        {
            textComp.text = text.Substring(0, i);
            time = 0;
            while (time < typeDelay)
            {
                time += Time.deltaTime;
                yield return new WaitForEndOfFrame();
            }
        }

    }

    public IEnumerator TypeOff()
    {
        // Counts down from the full string to empty, waiting typeDelay seconds after each step.
        for (int i = text.Length; i >= 0; i--)
        {
            textComp.text = text.Substring(0, i);
            yield return new WaitForSeconds(typeDelay);
        }
    }

}
