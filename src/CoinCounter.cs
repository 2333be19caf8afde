/*
 * Runs one timed match. Pressing Space starts the countdown, lets players move and re-enables
 * their tops. While the match is not running, every frame keeps players and tops frozen and the
 * timer reads "GAME". Each frame the remaining time is shown as MM:SS, the stopwatch hand turns,
 * and the stopwatch pulses near the end. When time runs out, the winner of the first two
 * registered players is shown and Space reloads the scene. Players register themselves through
 * AddPlayer from PlayerMovement.Start, which gives them their IDs and score texts.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class CoinCounter : MonoBehaviour
{
    public int playingPlayers = 0;
    public GameObject coinCounterPrefab;
    public float gameTime;
    public Text timeUI;
    public List<GameObject> currentPlayers = new List<GameObject>();
    public bool gameStarted = false;
    public Text spaceText;
    private ParticleSystem.EmissionModule confetti;
    public GameObject stopwatch;

    public GameObject p1score;
    public GameObject p2score;

    public GameObject winImage;
    public Sprite winImage1;
    public Sprite winImage2;

    public AudioClip music;

    void Awake()
    {
        winImage.SetActive(false);
        // At the start of the game, the players can't move
        foreach (GameObject player in currentPlayers)
        {
            player.GetComponent<PlayerMovement>().gameRunning = false;
            player.GetComponent<PlayerMovement>().topObject.GetComponent<TopMovement>().enabled = false;
        }
        // Confetti comes from the first child of this object's parent and stays off until a match
        // ends.
        confetti = transform.parent.GetChild(0).GetComponent<ParticleSystem>().emission;
        confetti.enabled = false;
    }

    void Update()
    {
        //zoom in add beginning
        if (!gameStarted)
        {
            // Before the start, the size is forced to 3 on every frame; nothing in this class
            // changes it after the start.
            GetComponent<Camera>().orthographicSize = 3;
        }

        // Pressing space to start the game
        if (Input.GetKeyDown(KeyCode.Space))
        {
            // Ending the game so pressing space restarts the whole level
            if (gameStarted && gameTime <= 0)
            {
                // The lines after LoadScene still run in this frame, so the players are unfrozen
                // briefly before the reload.
                Scene scene = SceneManager.GetActiveScene();
                SceneManager.LoadScene(scene.name);
            }

            // Allow the players to move again
            gameStarted = true;
            // Space unfreezes players at any time; if time is already zero, the else branch below
            // freezes them again in the same frame.
            foreach (GameObject player in currentPlayers)
            {
                player.GetComponent<PlayerMovement>().gameRunning = true;
                player.GetComponent<PlayerMovement>().topObject.GetComponent<TopMovement>().enabled = true;
            }
            spaceText.text = string.Empty;
        }

        // Both come from the time left rounded up to a whole second, so 59.2 seconds shows "01:00".
        float minutes = Mathf.Floor(Mathf.Ceil(gameTime) / 60);
        string minutesString = minutes.ToString();
        if (minutes < 10)
        {
            minutesString = "0" + minutes.ToString();
        }

        float secs = Mathf.Ceil(gameTime) % 60;
        string secsString = secs.ToString();
        if (secs < 10)
        {
            secsString = "0" + secs.ToString();
        }

        
        //arrow
        Vector3 currentWatchForward = stopwatch.transform.forward;

        stopwatch.transform.GetChild(1).GetComponent<RectTransform>().eulerAngles = currentWatchForward;
            Vector3 arrow = currentWatchForward;
            // The hand angle is 4 degrees per remaining second, so 90 seconds gives a full 360
            // degrees and zero time gives 0.
            arrow.z = 4*gameTime;
             stopwatch.transform.GetChild(1).GetComponent<RectTransform>().eulerAngles = arrow;

        //stopwatch pulses in the last seconds
        if (gameTime <= 15 && gameTime > 0)
        {
            // During the last 15 seconds the scale wobbles by ±20%, with y changing twice as fast
            // as x; z scale is 0.
            stopwatch.transform.GetComponent<RectTransform>().localScale = new Vector3(1 + Mathf.Sin(Time.time * 5) * 0.2f, 1 + Mathf.Sin(Time.time * 10) * 0.2f, 0);
        } else
        {
            stopwatch.transform.GetComponent<RectTransform>().localScale = Vector3.one;
        }

        // The text uses the values formatted above, from before this frame's decrement.
        if (gameTime > 0 && gameStarted)
        {
            confetti.enabled = false;
            gameTime -= Time.deltaTime;
            timeUI.text = minutesString + ":" + secsString;
        }
        else
        {
            timeUI.text = "GAME";

            foreach (GameObject player in currentPlayers)
            {
                player.GetComponent<PlayerMovement>().gameRunning = false;
                player.GetComponent<PlayerMovement>().topObject.GetComponent<TopMovement>().enabled = false;
            }

            if (gameStarted)
            {
                winImage.SetActive(true);
                spaceText.text = ("PRESS SPACE TO RESTART");
                confetti.enabled = true;

                // This needs at least two registered players, and only indices 0 and 1 are
                // compared; a higher score for index 0 shows winImage2, and a tie hides the image.
                if(currentPlayers[0].GetComponent<PlayerMovement>().score > currentPlayers[1].GetComponent<PlayerMovement>().score)
                {
                    winImage.GetComponent<Image>().sprite = winImage2;
                } else if (currentPlayers[0].GetComponent<PlayerMovement>().score == currentPlayers[1].GetComponent<PlayerMovement>().score)
                {
                    winImage.SetActive(false);
                    spaceText.text = ("DRAW!! SPACE TO RESTART");            
                } else
                {
                    winImage.GetComponent<Image>().sprite = winImage1;
                }
            }
        }
    }

    /// <summary>
    /// IDs start at 1 in registration order; the first player gets the p2score text and every later
    /// player gets p1score.
    /// </summary>
    public void AddPlayer(GameObject player)
    {
        playingPlayers++;
        Debug.Log("Added player " + playingPlayers.ToString() + "!");

        currentPlayers.Add(player);
        player.GetComponent<PlayerMovement>().playerID = playingPlayers;

        if (playingPlayers == 1)
        {
            player.GetComponent<PlayerMovement>().coinCounter = p2score;
        } 
        else
        {
            player.GetComponent<PlayerMovement>().coinCounter = p1score;
        }
    }
}
