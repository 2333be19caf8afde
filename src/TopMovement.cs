/*
 * Pushes a top with physics force from its own input axes, but only while its player has control.
 * Otherwise its first child wobbles, and it is set to 45 degrees once the body's velocity is
 * exactly zero. Coins the top touches add to the owning player's score.
 */
using UnityEngine;

public class TopMovement : MonoBehaviour
{
    [Range(1, 4)]
    public int playerID;

    public float speed = 2;
    public GameObject player;

    private float countdown = 3;

    private bool enableParticles;

    private void Update()
    {
        if (player.GetComponent<PlayerMovement>().canControlTop) {

            transform.GetChild(0).eulerAngles = Vector3.zero;

            countdown = 3;
            float horizontal = Input.GetAxisRaw("Top Horizontal " + playerID);
            float vertical = Input.GetAxisRaw("Top Vertical " + playerID);

       

            float horizontalSpeed = horizontal * speed;
            float verticalSpeed = vertical * speed;

            Vector3 direction = horizontalSpeed * Vector3.right + verticalSpeed * Vector3.forward;
            if (direction.magnitude > speed)
            {
                direction = direction.normalized * speed;
            }
            
            Rigidbody rb = GetComponent<Rigidbody>();
            // Force is the clamped direction times frame time, so at speed 2 a full push adds
            // about 0.03 per frame at 60 fps.
            rb.AddForce(direction * Time.deltaTime);

        } else
        {
            countdown -= Time.deltaTime;
            transform.GetChild(0).eulerAngles = transform.forward * Mathf.Sin(Time.time * 40) * 20;

            // Only an exactly zero velocity counts as stopped.
            if (GetComponent<Rigidbody>().velocity == Vector3.zero)
            {
                transform.GetChild(0).eulerAngles = transform.forward * 45;
            }
            
        }
    }

    private void OnCollisionEnter(Collision col)
    {
        if(col.transform.tag == "Coin")
        {
            player.GetComponent<PlayerMovement>().AddScore();
            if (col.transform.parent)
                col.transform.parent.GetComponent<RespawnCoin>().countdown = true;
            Destroy(col.transform.gameObject);
        }
        if (col.transform.tag == "Floor")
        {
            enableParticles = true;
        }
    }

    private void OnCollisionExit(Collision col)
    {
        if(col.transform.tag == "Floor")
        {
            enableParticles = false;
        }
    }
}
