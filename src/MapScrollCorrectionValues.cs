/*
 * ScriptableObject asset, creatable from the Create menu, storing a list of level-number and float
 * pairs.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu]
public class MapScrollCorrectionValues : ScriptableObject
{
    [SerializeField]
    public List<LevelNormal> LevelNormals;
}

[Serializable]
public class LevelNormal
{
    public int level;
    public float normal;
}
