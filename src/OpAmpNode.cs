/*
 * A node that, while the player is on it, shows its highlights and updates the combo. On the first
 * exit click it heals the player and plays the exit effects. GetPath returns the next path only
 * after an exit click.
 */
using UnityEngine;

public class OpAmpNode : BaseNode {
    public float HealAmmount = 2;

    public Transform EntryPoint;
    public Transform ExitPoint;
    
    private PathObject passedNextPath;
    bool left = false;

    public AudioSource LeavingSound;
    public ParticleSystem exitBurst;
    void Start () {
        player = FindObjectOfType<ElectricSprite>();
        SetupExit();
    }

    // Update is called once per frame
    void Update () {
        CheckIfShouldDie();

        // Once the player has lost, highlights and exit handling stop updating.
        if (player.Lost()) return;

        foreach (GameObject obj in highlights) {
            obj.SetActive(PlayerIsOn);
        }

        if (PlayerIsOn) {
            ComboUpdate();

            if (ExitClicked()) {
                passedNextPath = NextPath;
                // left limits the heal and effects to one time, while later clicks still set
                // passedNextPath again.
                if (!left) {
                    player.Heal(HealAmmount); 
                    player.CompletedNode();
                    exitBurst.Play();
                    exitButton.ExitBurst();
                    LeavingSound.Play();
                    ExitComboCheck();
                    left = true;
                }
       
            }

        }

        
    }

    public override PathObject GetPath()
    {
        return passedNextPath;
    }
}
