/*
 * Animates a row of ring sprites as a travelling bump. The wave array holds heights; a press or
 * click writes a half-sine into its first WaveLength points. UpdateWave, run every 0.01 seconds,
 * shifts every value one slot along and places each ring at its sampled height, with later rings
 * drawn on top.
 */
using UnityEngine;

public class WaveController : MonoBehaviour
{

    float[] wave;
    GameObject[] rings;

    public GameObject RingPrefab;

    public int NumRings;
    public int TotalPoints;
    public int WaveLength;
    public float MaxHeight;

    public void Start()
    {
        InitializeWave();
        InvokeRepeating("UpdateWave", 0, 0.01f);
    }

    public void Update()
    {
        if (Input.GetKeyDown(KeyCode.Space) || Input.GetMouseButtonDown(0))
        {
            CreateWave();
        }
    }

    void InitializeWave()
    {
        wave = new float[TotalPoints];
        for (int i = 0; i < wave.Length; i++)
        {
            wave[i] = 0;
        }

        rings = new GameObject[NumRings];
        for (int i = 0; i < NumRings; i++)
        {
            rings[i] = Instantiate(RingPrefab, transform);
            rings[i].GetComponent<SpriteRenderer>().sortingOrder = i;
        }
    }

    void CreateWave()
    {
        // Blocked while the previous bump still occupies index WaveLength - 1.
        if (wave[WaveLength - 1] > 0)
            return;

        // WaveLength 4 gives angles 0, π/4, π/2, 3π/4, so heights 0, 0.71, 1, 0.71 times
        // MaxHeight.
        var step = Mathf.PI / WaveLength;
        float angle = 0;
        for (int j = 0; j < WaveLength; j++)
        {
            wave[j] = Mathf.Sin(angle) * MaxHeight;
            angle += step;
        }
    }

    void UpdateWave()
    {
        // Walking from the end copies each value before it is overwritten.
        for (int i = TotalPoints - 1; i > 0; i--)
        {
            wave[i] = wave[i - 1];

            // In the last half-wavelength a sine cap falls from MaxHeight toward
            // MaxHeight·sin(π/WaveLength), shrinking the bump as it leaves.
            if (i > TotalPoints - WaveLength / 2)
            {
                var cap = Mathf.Sin((i - TotalPoints - WaveLength) * Mathf.PI / WaveLength) * MaxHeight;
                wave[i] = Mathf.Min(wave[i], cap);
            }
        }

        wave[0] = 0;

        for (int i = 0; i < NumRings; i++)
        {
            // x runs from 0.09 up toward 0.767 of the viewport width.
            var x = 0.09f + 0.677f * i / NumRings;
            // With 100 points and 10 rings, ring 3 reads wave[30].
            var y = 0.06f + wave[i * TotalPoints / NumRings];
            // Depth equal to the camera's distance puts the rings on the z = 0 plane for a camera
            // looking along z.
            var z = Mathf.Abs(Camera.main.transform.position.z);

            rings[i].transform.position = Camera.main.ViewportToWorldPoint(new Vector3(x, y, z));
        }
    }
}
