/*
 * Shows two debug text lines, one for the player and one for the opponent; callers pass finished
 * strings, and UpdateAll sets both at once.
 */
using UnityEngine;
using UnityEngine.UI;

public class BoxingDebugHUD : PanelBase
{
    [SerializeField] private Text _playerText = null;
    [SerializeField] private Text _opponentText = null;
    
    public void UpdatePlayer(string text)
    {
        _playerText.text = text;
    }
    
    public void UpdateOpponent(string text)
    {
        _opponentText.text = text;
    }

    public void UpdateAll(string playerString, string opponentString)
    {
        _playerText.text = playerString;
        _opponentText.text = opponentString;
    }
}
