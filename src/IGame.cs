/*
 * Contract for a game: an IState lifecycle plus id, name, tutorial content, image, costume, scores
 * and quitting, with IEquatable comparison.
 */
using UnityEngine;
using System;

public interface IGame : IState, IEquatable<IGame>
{
    int id { get; set; }
    string GetName();
    string GetTutorial();
    Type[] GetTutorialHUDS();
    string GetTip();
    Sprite GetImage();
    Costume GetCostume();
    float GetScore();
    int GetHighScore();
    void QuitGame();
}
