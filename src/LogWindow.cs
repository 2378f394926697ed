/*
 * Keeps a fixed pool of child lines and shows each new message on one of them for two seconds.
 */
using UnityEngine;

public class LogWindow : MonoBehaviour
{

    private void Start()
    {
        DataHolder.Instance.log = this;
    }

    public void Add(string msg, Color color)
    {
        // With no child lines the message is dropped.
        if (transform.childCount > 0)
        {
            // Reuses the first hidden line, or index 0 when all lines are visible; each used line
            // moves to the end, so index 0 holds the oldest message.
            int index = 0;
            for(int i=0; i<transform.childCount; i++)
            {
                if(!transform.GetChild(i).gameObject.activeSelf)
                {
                    index = i;
                    break;
                }
            }
            Transform line = transform.GetChild(index);
            line.SetAsLastSibling();
            line.gameObject.SetActive(true);
            line.GetComponent<LogString>().SetString(msg: msg, ttl: 2.0f, color: color);
        }
    }
}
