/*
 * Drives a wave-style worm. Awake allocates ring storage, and Start spawns the rings and then a
 * tail and head placed from the last ring. Each frame it couples neighbouring rings with vertical
 * forces, re-spaces them horizontally, moves the head after the last ring and tints one ring that
 * cycles along the body. On button release, a ring three places past the tinted one is kicked
 * upward with a force that grows with hold time.
 */
using System.Collections.Generic;
using UnityEngine;

public class WormController2 : Simpleton<WormController>
{
    public GameObject Head1Prefab;

    public GameObject Head2Prefab;

    public GameObject RingPrefab;

    public GameObject TailPrefab;

    public int NumRings;

    private GameObject[] rings;
    private List<Rigidbody2D> WormParts;

    public float RingsDistnace = 0.7f;
    private GameObject tail;
    private GameObject head;
    public float WaveSpeed;
    public float WaveForwardInflunceSpeed;

    public float MaxWaveForce = 1800f;

    public float TimeToPassAllRings = 3f;

    public float MinWaveHeight;
    private float spaceDownTime;
    private Vector3 headPosition;

    public Color32 LuncableRingColor = new Color32(255, 25, 255, 255);

    int preLunchableRing = 0;
    public int UpdateLunchableRing()
    {
        // White means no tint, which restores the previous ring before the next one is coloured.
        rings[preLunchableRing].GetComponent<SpriteRenderer>().color = new Color32(255, 255, 255, 255);
        // With TimeToPassAllRings 3 and 10 rings, fixedTime 7.5 gives 1.5 / 3 * 10 = 5, so ring 5.
        preLunchableRing =  (int)(NumRings * (Time.fixedTime % TimeToPassAllRings) /TimeToPassAllRings);
        rings[preLunchableRing].GetComponent<SpriteRenderer>().color = LuncableRingColor;
        return preLunchableRing;
    }

    public void Awake()
    {
        // NumRings must be set before Awake, since the storage is sized here and filled in Start.
        rings = new GameObject[NumRings];
        WormParts = new List<Rigidbody2D>();
    }

    public void Start()
    {
        SpawnRings();
        SpawnHeadAndTail();
    }

    void SpawnHeadAndTail()
    {
        var tPos = Camera.main.ViewportToWorldPoint(new Vector3(0.05f, 0.1f, 10));
        tail = Instantiate(TailPrefab, tPos, transform.rotation, transform);
        tail.GetComponent<SpriteRenderer>().sortingOrder = -1;

        // Needs SpawnRings to have run, as it reads the last ring.
        headPosition = rings[rings.Length - 1].transform.position + Vector3.up * 0.7f + Vector3.right * (RingsDistnace + 1);

        head = Instantiate(Head1Prefab, headPosition, transform.rotation, transform);
        head.GetComponent<SpriteRenderer>().sortingOrder = NumRings;
    }

    public void ReplaceToAngryHead()
    {
        head.GetComponent<SpriteRenderer>().sprite = Head2Prefab.GetComponent<SpriteRenderer>().sprite;
        Invoke("ReplaceToNormalHead", 1f);
    }

    public void ReplaceToNormalHead()
    {
        head.GetComponent<SpriteRenderer>().sprite = Head1Prefab.GetComponent<SpriteRenderer>().sprite;
    }

    void SpawnRings()
    {
        for(int i=0;i < NumRings; i++)
        {
            var pos = Camera.main.ViewportToWorldPoint(new Vector3(0.06f+ RingsDistnace * (i + 1) / NumRings, 0.1f, 10));            
            rings[i] = Instantiate(RingPrefab, pos, transform.rotation, transform);
            rings[i].GetComponent<SpriteRenderer>().sortingOrder = i;
            WormParts.Add(rings[i].GetComponent<Rigidbody2D>());
        }
    }

    public void Update()
    {
        // Indexes rings 6 and 7 directly, so NumRings must be at least 8; ring 6 gets a small
        // upward push while it falls and ring 7 rises.
        if (WormParts[6].velocity.y < 0)
            if (WormParts[7].velocity.y > 0)
            {
                WormParts[6].AddForce(Vector2.up * 17f);
            }
        // Anchors the first ring to the tail's height and the last ring to two units below the
        // head's spawn height.
        var delta = tail.transform.position.y - WormParts[0].transform.position.y;
        WormParts[0].AddForce(new Vector2(0, delta * Time.deltaTime * WaveSpeed*2));

        var deltaHead = (headPosition.y - 2) - WormParts[WormParts.Count-1].transform.position.y;
        WormParts[WormParts.Count-1].AddForce(new Vector2(0, deltaHead * Time.deltaTime * WaveSpeed*2));

        float heightDifference = 0;
        for (int i=1;i < WormParts.Count; i++)
        {
            var pDelta = WormParts[i-1].transform.position.y - WormParts[i].transform.position.y;
            heightDifference += Mathf.Abs(pDelta);
            WormParts[i - 1].AddForce(new Vector2(0, -pDelta * Time.deltaTime * WaveSpeed));
            // Adding the previous ring's vertical velocity carries a wave forward from tail toward
            // head.
            WormParts[i].AddForce(new Vector2(0, pDelta * Time.deltaTime * WaveSpeed + WormParts[i - 1].velocity.y * WaveForwardInflunceSpeed));
        }

        for(int i=0; i < WormParts.Count; i++)
        {
            // Spacing is 0.36 less a tenth of the mean gap: 8 rings with a total gap of 1.6 gives
            // 0.34.
            WormParts[i].position = new Vector2(WormParts[0].position.x + (0.36f - heightDifference / WormParts.Count * 0.1f)* i , WormParts[i].position.y);
        }


        // The head follows the last ring each frame, one unit up rather than the 0.7 used at
        // spawn.
        head.transform.position = rings[rings.Length-1].transform.position + Vector3.up * 1 + Vector3.right * (RingsDistnace + 1);
        
        if (Input.GetKeyDown(KeyCode.Space) || Input.GetMouseButtonDown(0))
        {
            spaceDownTime = Time.fixedTime;
        }

        UpdateLunchableRing();
        if (Input.GetKeyUp(KeyCode.Space) || Input.GetMouseButtonUp(0))
        {
            StartWave();
        }

    }


    void StartWave()
    {
        // Force is 1000 times the hold time plus MinWaveHeight, capped at MaxWaveForce; the index
        // is clamped to the last ring.
        WormParts[Mathf.Clamp(preLunchableRing + 3, 0, NumRings -1)].AddForce(Vector2.up * Mathf.Min(MaxWaveForce, 1000f*(MinWaveHeight + Time.fixedTime- spaceDownTime)));
    }
}
