using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// An asset-held list shared at run time; Items is serialized, so it is filled before OnEnable.
/// </summary>
public abstract class RuntimeSet<T> : ScriptableObject
{
    public List<T> Items = new List<T>();
}
