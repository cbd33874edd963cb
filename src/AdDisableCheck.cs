/*
 * Every frame, shows the donate button when the saved state has ads disabled, otherwise the
 * ad-disable button, and always hides the thank-you object.
 */
using UnityEngine;

public class AdDisableCheck : MonoBehaviour
{
    public GameObject AdDisableButton;
    public GameObject DonateButton;
    public GameObject ThankYou;


    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        var state = GameSaveState.SingleGameState.AdsDisabled;
        DonateButton.active = state;
        ThankYou.active = false;
        AdDisableButton.active = !state;
    }
}
