/*
 * Moves a bar's RectTransform along x in proportion to a value out of a maximum, and optionally
 * prints both numbers.
 */
using UnityEngine;
using UnityEngine.UI;

public class Slider : MonoBehaviour
{
    public RectTransform sliderRect;
    public Text text;

    private Vector3 sliderPos;

    private void Start()
    {
        sliderPos = Vector3.zero;
    }

    public void SetPosition(float currentValue, float maxValue)
    {
        if(maxValue <= 0.0f)
        {
            return;
        }

        // The offset is that fraction of the bar's own width; for example, 30 of 120 with width
        // 200 gives x = 50.
        sliderPos.x = currentValue / maxValue * sliderRect.sizeDelta.x;
        sliderRect.localPosition = sliderPos;
        if(text != null)
        {
            // The float overload floors both numbers for display; the ulong overload prints them
            // exactly.
            text.text =  Mathf.Floor(currentValue).ToString() + " / " + Mathf.Floor(maxValue).ToString();
        }
    }

    public void SetPosition(ulong currentValue, ulong maxValue)
    {
        if (maxValue <= 0)
        {
            return;
        }

        sliderPos.x = (float)currentValue / (float)maxValue * sliderRect.sizeDelta.x;
        sliderRect.localPosition = sliderPos;
        if (text != null)
        {
            text.text = currentValue.ToString() + " / " + maxValue.ToString();
        }
    }
}
