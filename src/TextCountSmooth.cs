/*
 * A coroutine that counts a Text label from curValue to target over duration seconds; it only runs
 * when started with StartCoroutine.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class TextCountSmooth : MonoBehaviour
{
    public static IEnumerator CountTo(Text label,
                                      int curValue, int target, float duration,
                                      int showDigits = _Cn.digits_5)
    {
        int start = curValue;
        for (float timer = 0; timer < duration; timer += Time.deltaTime)
        {
            float progress = timer / duration;
            // The cast truncates, and the loop ends before progress reaches 1, so the last line
            // sets target exactly; with a zero duration only that line runs.
            curValue = (int) Mathf.Lerp(start, target, progress);
            label.text = _Cn.BigNumberFormatted(curValue, showDigits);
            yield return null;
        }
        label.text = _Cn.BigNumberFormatted(target, showDigits);
    }
}
