/*
 * Progress bar scaled on x by count/limit; for example, limit 4 and two Increment calls give 0.5.
 */
using UnityEngine;
using UnityEngine.UI;

public class LoadingMenu : Menu
{
    [SerializeField]
    RectTransform bar;
    int count;
    int limit = 1;

    public void SetLimit(int limit)
    {
        this.limit = limit;
    }

    public void Increment()
    {
        count++;
        bar.localScale = new Vector3((float)count / limit, 1, 1);
    }
}
