/*
 * Fills a rectangle with sprite copies and drifts them up or down in a snaking path. Awake lays
 * out a jittered grid of random colour and scale, then fixes per-sprite direction, base x and sway
 * width. Update moves each sprite by speed vertically and sets x from the sine of its current y.
 */
using System.Collections.Generic;
using UnityEngine;

public class EnjambreScript : MonoBehaviour
{
    public Vector2 size;
    public float distance;
    public float speed;
    public GameObject sprite;

    public int maxSize;
    public float minShift;
    public float maxShift;

    public Color[] colors;

    private List<GameObject> sprites;
    private int[] directions;
    private float[] positions;
    private float[] shifts;

    private float left;
    private float right;
    private float top;
    private float bottom;

    private Vector3 pos;

    void Awake()
    {
        left = -size.x;
        right = size.x;
        top = size.y;
        bottom = -size.y;
        sprites = new List<GameObject>();
        // Grid spans ±size with step distance. For example, size (2,1) and distance 1 give x -2..1
        // and y 1..0, so 8 sprites.
        for(float x = left; x < right; x += distance)
        {
            for(float y = top; y > bottom; y -= distance)
            {
                GameObject s = Instantiate(sprite);
                s.GetComponent<SpriteRenderer>().color = colors[Random.Range(0, colors.Length)];
                if(maxSize > 1)
                    s.transform.localScale *= Random.Range(1, maxSize + 1);
                s.transform.SetParent(transform);
                s.transform.localPosition = new Vector3(x + Random.Range(0f, distance), y + Random.Range(0f, distance));
                s.SetActive(true);
                sprites.Add(s);
            }
        }
        directions = new int[sprites.Count];
        positions = new float[sprites.Count];
        shifts = new float[sprites.Count];
        for(int i = 0; i < directions.Length; i++)
        {
            directions[i] = Random.Range(-1f, 1f) > 0f ? 1 : -1;
            positions[i] = sprites[i].transform.localPosition.x;
            shifts[i] = Random.Range(minShift, maxShift);
        }
    }

    // Update is called once per frame
    void Update()
    {
        for(int i = 0; i < directions.Length; i++)
        {
            if(directions[i] == -1 && sprites[i].transform.localPosition.y < bottom ||
               directions[i] == 1 && sprites[i].transform.localPosition.y > top)
            {
                // The sprite flips only where sin(y) is near zero, so its sway offset is about
                // zero and x does not jump. Until then it keeps moving past the edge.
                if(Mathf.Abs(Mathf.Sin(sprites[i].transform.localPosition.y)) < 0.01f)
                    directions[i] = -directions[i];
                    
            }
            pos = sprites[i].transform.localPosition;
            // The sprite sways around its starting x with amplitude shifts[i].
            pos.x = positions[i] + directions[i] * Mathf.Sin(pos.y) * shifts[i];
            pos.y += Time.deltaTime * speed * directions[i];
            sprites[i].transform.localPosition = pos;
        }
    }
}
