using UnityEngine;

public class FixCamera : MonoBehaviour
{
    public Camera cam;

    // Start is called before the first frame update
    void Start()
    {
        fixCamera(cam);
    }

    static public void fixCamera(Camera cam)
    {

        // Get heigh and width
        float o_size = cam.orthographicSize;
        float h = Screen.height;
        float w = Screen.width;

        float targetAspect = 16.0f / 9.0f;
        float screenAspect = w / h;
        // A screen narrower than 16:9 enlarges the view, e.g. 4:3 gives 1.78/1.33 = 1.33, so size
        // 5 becomes 6.67.
        float aspectScale = targetAspect / screenAspect;

        // Wider screens keep the size. Each call multiplies the current size, so repeated calls
        // compound.
        if (aspectScale < 1.0f) //If I ever get one of these we can handle portrait
            aspectScale = 1.0f;
        cam.orthographicSize = o_size * aspectScale;
    }

    // Update is called once per frame
    void Update()
    {
        
    }
}
