using UnityEngine;

public class AddSystem : MonoBehaviour
{
    private float timeOfLastAd;
    public float BetweenAdTime;
    public static AddSystem Singleton;

    // Start is called before the first frame update
    void Start()
    {
        // The first instance keeps the ad timer across scenes; a later copy removes only this
        // component.
        if (Singleton == null)
        {
            timeOfLastAd = Time.time;
            DontDestroyOnLoad(gameObject);
            Singleton = this;
        }
        else
            Destroy(this); //Destroy this new singleton
    }

    public void ShowedAd()
    {
        timeOfLastAd = Time.time;
    }

    /// <summary>
    /// Requires strictly more than BetweenAdTime seconds since start or the last ShowedAd.
    /// </summary>
    public bool OkToShowAd()
    {
        if (GameSaveState.SingleGameState.AdsDisabled)
            return false;
        return Time.time - timeOfLastAd > BetweenAdTime;
    }
    // Update is called once per frame
    void Update()
    {

    }
}
