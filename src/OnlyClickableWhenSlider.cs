/*
 * Each frame, makes the button clickable only while the slider is at least minValueToClick, which
 * defaults to 2.
 */
using UnityEngine;
using UnityEngine.UI;

public class OnlyClickableWhenSlider : MonoBehaviour
{
    public Button myButton;
    public Slider mySlider;
    public int minValueToClick = 2;

    // Update is called once per frame
    void Update()
    {
        if (mySlider.value >= minValueToClick)
        {
            myButton.interactable = true;
        }
        else
        {
            myButton.interactable = false;
        }
    }
}
