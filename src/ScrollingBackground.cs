/*
 * Scrolls the child tiles left at ScrollSpeed and moves any tile past -1.5 widths back to +1.5,
 * making an endless strip.
 */
using UnityEngine;

public class ScrollingBackground : MonoBehaviour
{

    public float ScrollSpeed = 0.2f;
    Transform[] background;
    float backgroundWidth;

    public void Start()
    {
        // The result includes this object's own transform, which both loops skip.
        background = GetComponentsInChildren<Transform>();
        // Spacing 0.02 less than the real width makes neighbours overlap slightly.
        backgroundWidth = background[0].gameObject.GetComponentInChildren<Renderer>().bounds.size.x - 0.02f;

        // Tiles start at -0.5 widths: width 10 places them at -5, 5, 15.
        Vector3 pos = Vector3.right * -backgroundWidth * 0.5f;
        for (int i = 0; i < background.Length; i++)
        {
            if (background[i] != transform)
            {
                background[i].position = pos;
                pos += Vector3.right * backgroundWidth;
            }
        }
    }

    public void Update()
    {
        for (int i = 0; i < background.Length; i++)
        {
            if (background[i] != transform)
            {
                if (background[i].position.x < -backgroundWidth * 1.5)
                {
                    background[i].position = Vector3.right * backgroundWidth * 1.5f;
                }
                background[i].position += Vector3.left * ScrollSpeed * Time.deltaTime;
            }
        }
    }
}
