/*
 * Draws an attack arrow from origin to target as a head sprite and up to 20 tail sprites revealed
 * one by one. Awake and SetTarget derive length from the distance, rotate the object along origin
 * to target and place it at target. Awake scales by 20 and SetTarget by 13, so a distance of 1
 * gives 20 or 13 sprites. Every 0.3 s FixedUpdate calls Animate, which shows tail[index-1]
 * counting down and then the head. Every 1.8 s the tail is hidden again and the count restarts.
 */
using UnityEngine;

public class ScrollingArrow : MonoBehaviour {
    public float speed = 1;
    public float alpha = 1;
    public tk2dSprite head;
    public tk2dSprite[] tail = new tk2dSprite[20];
    public int length = 20;
    int index;
    public Vector3 target, origin;
    float lastTime, lastReset;

    void Awake()
    {
        length = Mathf.FloorToInt(Vector3.Distance(target, origin) * 20);
        length = length <= 20 ? length : 20;
        // All 20 tail slots are touched whatever the length, so every entry must be assigned.
        for (int i = 0; i < 20; i++)
        {
            tail[i].color = new Color(1, 1, 1, alpha);
            tail[i].GetComponent<Renderer>().enabled = false;
        }
        head.GetComponent<Renderer>().enabled = false;
        index = length;
        float angle = Utils.AngleSigned(target - origin, new Vector3(0, 1, 0), new Vector3(0, 0, 1));
        transform.localRotation = Quaternion.Euler(new Vector3(0, 0, -angle));
        transform.position = target;
    }

    public void SetTarget(Vector3 target1, Vector3 origin1)
    {
        target = target1;
        origin = origin1;
        for (int i = 0; i < 20; i++)
        {
            tail[i].GetComponent<Renderer>().enabled = false;
        }
        length = Mathf.FloorToInt(Vector3.Distance(target, origin) * 13);
        length = length <= 20 ? length : 20;
        index = length;
        lastTime = 0;
        lastReset = 0;
        float angle = Utils.AngleSigned(target - origin, new Vector3(0, 1, 0), new Vector3(0, 0, 1));
        transform.localRotation = Quaternion.Euler(new Vector3(0, 0, -angle));
        transform.position = target;
    }

    void FixedUpdate()
    {
        if (Time.time - lastTime > 0.3f)
        {
            lastTime = Time.time;
            Animate();
            // lastReset is compared with the tick time, so the restart happens on the first tick
            // more than 1.8 s after the previous one.
            if (lastTime - lastReset > 1.8f)
            {
                lastReset = lastTime;
                index = length;
                for (int i = 0; i < 20; i++)
                {
                    tail[i].GetComponent<Renderer>().enabled = false;
                }
            }
        }
    }

    void Animate()
    {
        if (index < 1)
        {
            head.GetComponent<Renderer>().enabled = true;
        }
        else
        {
            tail[index - 1].GetComponent<Renderer>().enabled = true;
        }
        index--;
        if (index > 0)
        {
            // The head fades in as the tail grows. For example, with length 10 and index 9 after
            // the decrement, alpha is (10-9+5)/10*0.3 = 0.18. When index reaches 0 or below it is
            // fixed at 0.85, so a zero length never divides.
            head.color = new Color(1, 1, 1, (float)((length - index + 5) / (float)length * 0.3f));
        }
        else
        {
            head.color = new Color(1, 1, 1, 0.85f);
        }
    }
}
