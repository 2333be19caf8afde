/*
 * Moves one player with that player's own input axes, spawns and links its top, and decides every
 * frame whether the player controls the top. For control, a raycast toward the top must first hit
 * that top's tag, and the top must be within maxDist. Before the game runs, horizontal input
 * cycles the face material instead. The control state drives head jitter, hand poses, materials
 * and a beam to the top. After a hit from another top, a cooldown makes the body blink and blocks
 * coin pickup; such a hit drops up to three coins.
 */
using UnityEngine;
using UnityEngine.UI;

public class PlayerMovement : MonoBehaviour
{
    [Range(1, 4)]
    public int playerID;

    public float speed = 3;
    public GameObject topPrefab;
    public GameObject topObject;
    public bool canControlTop;
    public float maxDist;
    private Vector3 topDir;
    /// <summary>
    /// Everything except layer 8 can block the control raycast.
    /// </summary>
    private int layerMask = ~(1 << 8);
    public GameObject coinCounter;
    public int score = 0;
    private Vector3 headStartPos;
    private Vector3 handStartPos;
    public GameObject coinPrefab;

    //COLORING
    public Material focusedHandMat;
    public Material openHandMat;
    public Material focusedHead;
    public Material worriedHead;

    private LineRenderer beam;

    public bool gameRunning = false;

    private float cooldown = 3f;

    private int faceId;
    public Material[] faces;
    private bool buttonPressed = false;

    public AudioClip[] audio;
    public AudioSource source;

    private void Start()
    {
        headStartPos = transform.GetChild(0).transform.localPosition;
        handStartPos = transform.GetChild(1).transform.localPosition;
        // The hand's x is zeroed so the later ±1 or ±1.3 right offsets place the hands
        // symmetrically.
        handStartPos.x = 0;

        // add player to the camera coincounter thing
        Camera.main.GetComponent<CoinCounter>().AddPlayer(gameObject);

        // This runs after AddPlayer has set playerID, so the top gets the right ID and the tag
        // "Top N" that the raycast check compares against.
        topObject = Instantiate(topPrefab);
        topObject.transform.GetComponent<TopMovement>().player = transform.gameObject;
        topObject.transform.GetComponent<TopMovement>().playerID = playerID;
        topObject.tag = "Top " + playerID;

        // Spawn the top on top of the player
        topObject.transform.position = transform.position + Vector3.forward * -2 + Vector3.up;

        beam = GetComponent<LineRenderer>();

        faceId = Random.Range(0, faces.Length);

        beam.enabled = false;
    }

    private void Update()
    {
        float horizontal = Input.GetAxisRaw("Player Horizontal " + playerID);
        float vertical = Input.GetAxisRaw("Player Vertical " + playerID);

        float horizontalSpeed = horizontal * speed;
        float verticalSpeed = vertical * speed;

        Vector3 direction = horizontalSpeed * Vector3.right + verticalSpeed * Vector3.forward;

        
        // The beam is switched off every frame and turned back on below only while the player is
        // in control and in range.
        beam.enabled = false;

        if (!gameRunning)
        {
            if (Mathf.Abs(horizontal) < 0.2f)
            {
                // buttonPressed is a debounce: a push past 0.2 changes the face once, and the
                // stick must return below 0.2 before the next change.
                buttonPressed = false;
            } 
            if (Mathf.Abs(horizontal) > 0.2f && !buttonPressed)
            {
                
                buttonPressed = true;
                // Adding faces.Length before the modulo keeps the index from going negative; with
                // 4 faces, index 0 and input -1 give 3. Rounding before the modulo wraps index 3
                // and input 0.6 to 0.
                faceId = Mathf.RoundToInt(Mathf.Max(0, faces.Length + faceId + horizontal)) % faces.Length;
           
        }
            // The face material goes on the head's first child; this runs only before or after the
            // game.
            transform.GetChild(0).GetChild(0).GetComponent<MeshRenderer>().sharedMaterial = faces[faceId];
        } else {
            // The beam texture scrolls by half a unit per second.
            float offset = - Time.time * .5f;
            beam.material.SetTextureOffset("_MainTex", new Vector2(offset, 0));

            // Diagonal input is clamped: (1,1) at speed 3 has magnitude 4.24, which is cut to 3.
            if (direction.magnitude > speed)
            {
                direction = direction.normalized * speed;
            }

            transform.Translate(direction * Time.deltaTime);

            //raycast from top to see if this player is controlling the top
            topDir = topObject.transform.position - transform.position;
            float dist = Mathf.Abs(Vector3.Distance(transform.position, topObject.transform.position));
            RaycastHit hit;
            // canControlTop only changes when the ray hits something; if nothing is hit, the
            // previous value is kept.
            if (Physics.Raycast(transform.position, topDir, out hit, 20000, layerMask))
            {
                if (hit.transform.gameObject.tag == ("Top " + playerID) && dist <= maxDist)
                {
                    canControlTop = true;
                }
                else
                {
                    canControlTop = false;
                }
            }

            if (canControlTop)
            {
                // show focus on face
                transform.GetChild(0).transform.localPosition = headStartPos + new Vector3(Random.Range(-0.023f, 0.023f) , 0,  Random.Range(-0.023f, 0.023f));
                transform.GetChild(0).GetComponent<MeshRenderer>().sharedMaterial = focusedHead;
            } else
            {
                transform.GetChild(0).transform.localPosition = headStartPos;
                transform.GetChild(0).GetComponent<MeshRenderer>().sharedMaterial = worriedHead;
            }

            
            if (canControlTop)
            {
                // show whether focus on top
                transform.GetChild(1).GetComponent<MeshRenderer>().sharedMaterial = focusedHandMat;
                transform.GetChild(2).GetComponent<MeshRenderer>().sharedMaterial = focusedHandMat;

                
                //move hands closer to body when focused on top
                transform.GetChild(1).transform.localPosition = handStartPos + transform.right * -1 + transform.up * Mathf.Sin(Time.time * 15) * 0.1f;
                transform.GetChild(1).transform.eulerAngles = Vector3.zero;
                 
                transform.GetChild(2).transform.localPosition = handStartPos + transform.right *  1 + transform.up * Mathf.Sin(Time.time * 15) * 0.1f;
                transform.GetChild(2).transform.eulerAngles = Vector3.zero;
                
            }
            else
            {
                transform.GetChild(1).GetComponent<MeshRenderer>().sharedMaterial = openHandMat;
                transform.GetChild(2).GetComponent<MeshRenderer>().sharedMaterial = openHandMat;

                // When out of control, the hands tilt around ±125 degrees, offset by a fast sine,
                // and flap 0.3 up and down at 1.3 units out.
                transform.GetChild(1).transform.eulerAngles = (transform.forward * (-25 + Mathf.Sin(Time.time * 50))) * -5;
                transform.GetChild(2).transform.eulerAngles = (transform.forward * (-25 + Mathf.Sin(Time.time * 50))) * 5;
                transform.GetChild(1).transform.localPosition = handStartPos + transform.right * -1.3f + transform.up * Mathf.Sin(Time.time * 30) * 0.3f;
                transform.GetChild(2).transform.localPosition = handStartPos + transform.right * 1.3f + transform.up * Mathf.Sin(Time.time * 30) * -0.3f;
                

            }


            // Child 3 flips its x scale every 0.125 seconds.
            if (Time.time % .25f <= .125f)
                transform.GetChild(3).transform.localScale = new Vector3(-1, 1, 1);
            else
                transform.GetChild(3).transform.localScale = Vector3.one;




            // Pickups need cooldown > 3 and hits need ≥ 3. The blink runs until 3.2, so it lasts
            // about 3.2 seconds after a hit and 0.2 seconds at startup, since cooldown begins at
            // 3. Renderers toggle every 0.05 seconds.
            if (cooldown <= 3.2f)
            {
                cooldown += Time.deltaTime;
                if (Time.time % .1f <= .05f)
                {
              
                    foreach (MeshRenderer child in transform.GetComponentsInChildren<MeshRenderer>()) child.enabled = false;
                }
                else
                {
                    foreach (MeshRenderer child in transform.GetComponentsInChildren<MeshRenderer>()) child.enabled = true;

                }

            }
            else
            {
                foreach (MeshRenderer child in transform.GetComponentsInChildren<MeshRenderer>()) child.enabled = true;

            }

              // Line Renderer!!/////////////////

            float currDist = Vector3.Distance(transform.position, topObject.transform.position);
            // The texture repeats once per 6 units, so a top 12 units away shows two repeats.
            beam.material.SetTextureScale("_MainTex", new Vector2(currDist / 6, 1));
            if (this.canControlTop)
            {
                if (currDist <= maxDist)
                {
                    beam.enabled = true;
                }
            }

                // The beam starts 10% of the way from the player to the top, raised 1.5 units, and
                // ends at the top's centre.
                Vector3 linePos = transform.position * 0.9f + topObject.transform.position * 0.1f;
                linePos.y += 1.5f;
                beam.SetPosition(0, linePos);
                beam.SetPosition(1, topObject.transform.position);

        }
    }

    private void OnDrawGizmos()
    {
        Gizmos.color = Color.black;
        // The wire sphere shows maxDist; the ray is green while in control and red otherwise.
        Gizmos.DrawWireSphere(transform.position, maxDist);

        if (canControlTop)
        {
            Gizmos.color = Color.green;
        } else
        {
            Gizmos.color = Color.red;
        }
 
        Gizmos.DrawRay(transform.position, topDir);
    }

    public void AddScore()
    {
        score++;
        // Both this player's own coin touches and its top's coin touches call this.
        coinCounter.GetComponent<Text>().text = score.ToString();
    }

    private void OnCollisionEnter(Collision col)
    {
        if (col.transform.tag == "Coin" && cooldown > 3)
        {
            AddScore();
            // Coins from coinSpawner are children of a spawn point, which is told to respawn;
            // dropped coins have no parent.
            if (col.transform.parent)
                col.transform.parent.GetComponent<RespawnCoin>().countdown = true;
            Destroy(col.transform.gameObject);
        }
        // Only tops other than this player's own count as hits.
        if(cooldown >= 3 && col.transform.GetComponent<IsTop>() && col.gameObject != topObject)
        {
            Debug.Log("TOT HIER");
            int lostCoins = 3;
            // Losing 3 is capped at the current score; at score 1, lostCoins becomes 1 and only one
            // coin drops.
            score -= lostCoins;
            if(score < 0)
            {
                lostCoins += score;
                score = 0;
            }
            Debug.Log(lostCoins);
            coinCounter.GetComponent<Text>().text = score.ToString();

            // Each dropped coin gets an upward force of 20 and random whole-number sideways forces
            // from -10 to 9.
            for (int i = 0; i < lostCoins; i++)
            {
                GameObject coin = Instantiate(coinPrefab, transform.position, Quaternion.identity);
                coin.GetComponent<Rigidbody>().AddForce(this.transform.up * 20 + this.transform.right * Random.Range(-10, 10) + this.transform.forward * Random.Range(-10, 10));
            }

            // Setting cooldown to 0 starts the window with no pickups and no hits.
            cooldown = 0;

        }
    }
}
