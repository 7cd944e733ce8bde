/*
 * Scene identifiers numbered from 0, with Empty placed below them at -1.
 */
using UnityEngine;

[System.Serializable]
public enum SceneLevel
{
    Empty = -1,

    Title = 0,

    MainGame = 1,

    OpeningCG = 2,

    LoadingPage = 3,
}
