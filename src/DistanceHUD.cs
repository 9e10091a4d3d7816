/*
 * Shows a distance, appending " m" so "12.5" displays as "12.5 m".
 */
using UnityEngine;
using UnityEngine.UI;

public class DistanceHUD : PanelBase
{
    [SerializeField]
    private Text _display = null;
    
    public void UpdateDisplay(string text)
    {
        _display.text = text +" m";
    }
}
