/*
 * Shows one log line for a set time and then hides it, fading the text out over the final half
 * second.
 */
using UnityEngine;
using UnityEngine.UI;

public class LogString : MonoBehaviour
{
    float timeToLive;
    Text text;

    private void Update()
    {
        // Zero time left means idle, so a line never given a message does nothing.
        if (timeToLive > 0.0f)
        {
            timeToLive -= Time.deltaTime;
            if(timeToLive <= 0.0f)
            {
                gameObject.SetActive(false);
            }
            if (timeToLive <= 0.5f)
            {
                // Alpha is twice the remaining time; for example, 0.25 s left gives alpha 0.5.
                text.color = new Color(text.color.r, text.color.g, text.color.b, timeToLive * 2.0f);
            }
        }
    }

    public void SetString(string msg, float ttl, Color color)
    {
        text = GetComponent<Text>();
        text.text = msg;
        text.color = color;
        timeToLive = ttl;
    }
}
