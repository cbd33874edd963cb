using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class EndPanel : HintPanel
{
    public UIController controller;
    public string NextScene;
    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    IEnumerator delayQuit()
    {
        yield return new WaitForSeconds(DelayAfter);
        controller.QuitGame(NextScene);
    }

    /// <summary>
    /// Instead of fading in, it waits DelayAfter seconds and then quits to NextScene.
    /// </summary>
    public override void FadeIn()
    {
        StartCoroutine(delayQuit());
    }
}
