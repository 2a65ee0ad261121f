/*
 * Runs a worm in one of two modes fixed at Start. Wave mode spawns ring rigidbodies between a tail
 * and a head, couples neighbours with vertical forces each frame, cycles a highlighted ring along
 * the body and, on button release, kicks a ring three places past it. Fire mode spawns a turret
 * head that a repeating timer sweeps, and fires a projectile on each press.
 */
using System.Collections.Generic;
using UnityEngine;

public class WormController : Simpleton<WormController>
{
    public float RingsDistnace = 0.7f;

    public enum Mode
    {
        Wave,
        Fire
    }

    public Mode GameMode;

    public GameObject Head1Prefab;

    public GameObject Head2Prefab;

    public GameObject RingPrefab;

    public GameObject TailPrefab;

    public Sprite SelectedWormTexture;

    public int NumRings;

    public float WaveSpeed;
    public float WaveForwardInflunceSpeed;

    public float MaxWaveForce = 1800f;

    public float TimeToPassAllRings = 5f;
     
    public float MinWaveHeight;

    public int Steps = 100;

    private float spaceDownTime;

    /// <summary>
    /// Sweep angle in degrees, set by RotateGun and used when firing.
    /// </summary>
    public int CurrentAngle { get; private set; }

    /// <summary>
    /// Kept so the next update can restore this ring's sprite.
    /// </summary>
    private int preLunchableRing = 0;

    private GameObject tail;
    private Vector3 headPosition;
    private GameObject[] rings;
    private List<Rigidbody2D> wormParts;
    private GameObject head;

    public GameObject FireWormPrefab;
    public GameObject ProjectilePrefab;

    public void Start()
    {
        // Each mode builds only its own objects, so GameMode must not change after Start.
        if (GameMode == Mode.Wave)
        {
            rings = new GameObject[NumRings];
            wormParts = new List<Rigidbody2D>();
            SpawnRings();
            SpawnHeadAndTail();
        }
        else
        {
            head = Instantiate(FireWormPrefab, Camera.main.ViewportToWorldPoint(new Vector3(0.5f, 0, 10)), this.transform.rotation, this.transform);
            head.transform.localScale *= 0.5f;
            // RotateGun is called by its string name, so renaming that method silently stops the
            // sweep.
            InvokeRepeating("RotateGun", 0f, 0.01f);
        }
    }

    void SpawnHeadAndTail()
    {
        var tPos = Camera.main.ViewportToWorldPoint(new Vector3(0.05f, 0.1f, 10));
        tail = Instantiate(TailPrefab, tPos, transform.rotation, transform);
        tail.GetComponent<SpriteRenderer>().sortingOrder = -1;

        // Needs SpawnRings to have filled rings first, as it reads the last ring.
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
        for (int i = 0; i < NumRings; i++)
        {
            // With RingsDistnace 0.7 and 10 rings, viewport x runs from 0.13 for the first ring to
            // 0.76 for the last.
            var pos = Camera.main.ViewportToWorldPoint(new Vector3(0.06f + RingsDistnace * (i + 1) / NumRings, 0.1f, 10));
            rings[i] = Instantiate(RingPrefab, pos, transform.rotation, transform);
            rings[i].GetComponent<SpriteRenderer>().sortingOrder = i;
            wormParts.Add(rings[i].GetComponent<Rigidbody2D>());
        }
    }

    public void Update()
    {
        if (GameMode == Mode.Wave)
            UpdateWave();
        else
            UpdateFire();
    }
    int UpdateLunchableRing()
    {
        rings[preLunchableRing].GetComponent<SpriteRenderer>().sprite = RingPrefab.GetComponent<SpriteRenderer>().sprite;        
        // Maps time within each cycle to a ring: with 10 rings and a 5 s cycle, fixedTime 12.3
        // gives 2.3 / 5 * 10 = 4.6, so ring 4.
        preLunchableRing = (int)(NumRings * (Time.fixedTime % TimeToPassAllRings) / TimeToPassAllRings);
        rings[preLunchableRing].GetComponent<SpriteRenderer>().sprite = SelectedWormTexture;
        return preLunchableRing;
    }

    void UpdateWave()
    {
        // Pulls the first ring toward the tail's height and the last ring toward two units below
        // the head's spawn height.
        var delta = tail.transform.position.y - wormParts[0].transform.position.y;
        wormParts[0].AddForce(new Vector2(0, delta * Time.deltaTime * WaveSpeed * 2));

        var deltaHead = (headPosition.y - 2) - wormParts[wormParts.Count - 1].transform.position.y;
        wormParts[wormParts.Count - 1].AddForce(new Vector2(0, deltaHead * Time.deltaTime * WaveSpeed * 2));

        float heightDifference = 0;
        for (int i = 1; i < wormParts.Count; i++)
        {
            var pDelta = wormParts[i - 1].transform.position.y - wormParts[i].transform.position.y;
            heightDifference += Mathf.Abs(pDelta);
            wormParts[i - 1].AddForce(new Vector2(0, -pDelta * Time.deltaTime * WaveSpeed));
            // The previous ring's vertical velocity, scaled by WaveForwardInflunceSpeed, pushes
            // the next ring, which carries a wave from tail toward head.
            wormParts[i].AddForce(new Vector2(0, pDelta * Time.deltaTime * WaveSpeed + wormParts[i - 1].velocity.y * WaveForwardInflunceSpeed));
        }

        for(int i=0; i < wormParts.Count; i++)
        {
            // A taller wave squeezes the spacing: 10 rings with a total gap of 2 gives 0.36 - 0.02
            // = 0.34.
            wormParts[i].position = new Vector2(wormParts[0].position.x + (0.36f - heightDifference / wormParts.Count * 0.1f)* i , wormParts[i].position.y);
        }


        head.transform.position = new Vector3(rings[rings.Length - 1].transform.position.x + 0.2f, headPosition.y - .8f, head.transform.position.z);

        if (Input.GetKeyDown(KeyCode.Space) || Input.GetMouseButtonDown(0))
        {
            spaceDownTime = Time.fixedTime;
        }

        // Runs before the release check so StartWave uses this frame's ring.
        UpdateLunchableRing();
        if (Input.GetKeyUp(KeyCode.Space) || Input.GetMouseButtonUp(0))
        {
            StartWave();
        }

    }


    void StartWave()
    {
        // With MinWaveHeight 0.2, a 0.5 s hold gives force 700; a 2 s hold gives 2200, capped to
        // 1800.
        wormParts[Mathf.Clamp(preLunchableRing + 3, 0, NumRings - 1)].AddForce(Vector2.up * Mathf.Min(MaxWaveForce, 1000f * (MinWaveHeight + Time.fixedTime - spaceDownTime)));
    }

    void RotateGun()
    {
        currentStep = (currentStep + 1) % Steps;
        // With Steps 100, step 0 gives angle -45 and step 50 gives 45, then the angle swings back.
        float t = Mathf.Sin(Mathf.PI / Steps * currentStep);

        CurrentAngle = (int)(t * 90 - 45);
        Debug.Log(CurrentAngle);

        head.transform.rotation = Quaternion.AngleAxis(CurrentAngle + 70, Vector3.forward);
    }

    int currentStep;
    void UpdateFire()
    {
        if (Input.GetKeyDown(KeyCode.Space) || Input.GetMouseButtonDown(0))
        {
            var missile = Instantiate(ProjectilePrefab, head.transform.position, Quaternion.AngleAxis(CurrentAngle + 45, Vector3.forward), this.transform);
            // Direction is Vector3.right turned CurrentAngle + 90 degrees about z, so angle 0
            // fires straight up.
            missile.GetComponent<Rigidbody2D>().AddForce(Quaternion.AngleAxis(CurrentAngle + 90, Vector3.forward) * Vector3.right * 1000);
        }

    }
}
