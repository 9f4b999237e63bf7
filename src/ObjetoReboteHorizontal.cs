/*
 * Swings the object along its local x axis around its start position, sweeping from -distance to
 * +distance and reversing direction each time t passes 1.
 */
using UnityEngine;

public class ObjetoReboteHorizontal : MonoBehaviour
{
    public float distance;
    public float speed;

    [HideInInspector]
    public bool right;

    Vector3 basePos;
    float t;
    float x;

    // Use this for initialization
    void Start()
    {
        basePos = transform.localPosition;
        t = 0;
        x = 0;
        right = true;
    }

    // Update is called once per frame
    void Update()
    {
        // A sweep takes 1/speed seconds, so a speed of 0.5 gives 2 seconds.
        t += Time.deltaTime * speed;
        x = Mathf.Lerp(-distance, distance, t);
        if (t > 1){
            t = 0;
            x = -distance;
            right = !right;
        }
        var pos = transform.localPosition;
        if(right) {
            pos.x = basePos.x + x;
        } else {
            pos.x = basePos.x - x;
        }
        transform.localPosition = pos;

    }
}
