/*
 * Serializable pair of a colour name and a colour that defaults to white.
 */
using System;
using UnityEngine;

[Serializable]
public class HumanFavouriteColor
{
    public string ColorName;

    public Color ColorValue = Color.white;
}
