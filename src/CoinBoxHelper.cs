using System;
using UnityEngine;

public class CoinBoxHelper : MonoBehaviour
{
    /// <summary>
    /// Starting hit count, copied into the float counter in Start and afterwards used only as the
    /// alpha denominator.
    /// </summary>
    public int NumberOfHits = 3;
    public float CoinChanceOnHit = 0.5f;

    public ParticleSystem coinPS;
    public AudioClip[] coinClips;
    private AudioSource coinSource;

    /// <summary>
    /// Hits left, kept as a float so the alpha division yields a fraction rather than integer zero.
    /// </summary>
    private float numberOfHits;
    private SpriteRenderer spriteRenderer;


    // Start is called before the first frame update
    void Start()
    {
        spriteRenderer = this.GetComponent<SpriteRenderer>();
        coinSource = this.GetComponent<AudioSource>();
        this.numberOfHits = NumberOfHits;
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    private void OnTriggerEnter2D(Collider2D collider)
    {
        if(collider.CompareTag("Player") && numberOfHits > 0)
        {
            // Random.value lies in [0,1], so a chance of 0.5 drops a coin on about half the hits.
            if (UnityEngine.Random.value < this.CoinChanceOnHit)
            {
                coinPS.Play();
                coinSource.PlayOneShot(coinClips[UnityEngine.Random.Range(0, this.coinClips.Length)]);
            }

            this.numberOfHits--;

            Color color = spriteRenderer.color;
            // The sprite fades with each hit: with 3 hits, alpha goes 2/3, then 1/3, then 0.
            color.a = this.numberOfHits / this.NumberOfHits;
            spriteRenderer.color = color;
            
            if(numberOfHits <= 0)
            {
                // Invoke finds these methods by name, so renaming them breaks the calls; the
                // collider goes first to stop further triggers while the sound and particles
                // finish.
                Invoke("deactivate", 1.0f);
                Invoke("deactivateCollider", 0.1f);
            }
        }
    }

    private void deactivateCollider()
    {
        this.gameObject.GetComponent<Collider2D>().enabled = false;
    }

    private void deactivate()
    {
        this.gameObject.SetActive(false);
    }
}
