using UnityEngine;
using UnityEngine.UI;

public class CanvasFix : MonoBehaviour
{
    public CanvasScaler scaler;


    // Start is called before the first frame update
    void Start()
    {
        FixCanvas(scaler);
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    static private void FixCanvas(CanvasScaler scaler)
    {

        // Get heigh and width
        float h = Screen.height;
        float w = Screen.width;

        float targetAspect = 16.0f / 9.0f;
        float screenAspect = w / h;
        float aspectScale = targetAspect / screenAspect;

        // Below 1 means the screen is wider than 16:9, e.g. 2400x1080 gives 2.22 and a scale of
        // 0.8, so the canvas matches height. Narrower screens keep the scaler's own setting.
        if (aspectScale < 1.0f)
        {
            scaler.matchWidthOrHeight = 1;
        }
    }
}
