/*
 * Scrolls this object against the player's movement to loop a background, either along x relative
 * to a fixed start of -4 or along y, scaled and wrapped by XMax.
 */
using UnityEngine;

public class BackgroundLoop : MonoBehaviour
{
    public GameObject Player; 
    public float StartingX;
    public float Scale;
    public float XMax;
    public bool ChangeX;

    private float playerStart = -4.0f;

    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        if (ChangeX)
        {
            var distance = Player.transform.position.x - playerStart;
             // The remainder keeps the offset within XMax; e.g. distance 10, Scale 0.5 and XMax 3
             // give -(5 % 3) = -2.
             var newXPosition = -((distance * Scale) % (XMax));

            var currentpos = gameObject.transform.localPosition;
            currentpos.x = newXPosition;
            gameObject.transform.localPosition = currentpos;
        } else
        {
            var distance = Player.transform.position.y;
            var newYPosition = -((distance * Scale) % (XMax));

            var currentpos = gameObject.transform.localPosition;
            currentpos.y = newYPosition;
            gameObject.transform.localPosition = currentpos;
        }
    }

    
}
