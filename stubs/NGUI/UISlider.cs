// Stand-in for NGUI's UISlider and UIPlaySound: a value with its foreground widget, and a sound button's clip
// (there is no sound device, so playing it only counts).
using UnityEngine;

public class UISlider : MonoBehaviour
{
    public UIWidget foregroundWidget;
    public float value;
}

public class UIPlaySound : MonoBehaviour
{
    public AudioClip audioClip;
    public int playCount;

    public void Play()
    {
        playCount++;
    }
}
