/*
 * A serializable key/value holder used for inspector-editable mappings, plus a per-component
 * vector lerp helper.
 */
using System;
using UnityEngine;

[Serializable]
public class Pair<K, V>
{
    [SerializeField]
    K _key;
    [SerializeField]
    V _value;
    
    public Pair(K key, V value)
    {
        _key = key;
        _value = value;
    }

    public K Key { get {return _key;} set {_key = value;} }
    public V Value { get {return _value;} set {_value = value;} }
}

public static class VectorMethods
{
	/// <summary>
	/// Mathf.Lerp clamps t to 0–1. For example, from (0,0,0) to (10,20,30), t = 0.5 gives
	/// (5,10,15), and t = 2 gives (10,20,30).
	/// </summary>
	public static Vector3 LerpVector(Vector3 a, Vector3 b, float t)
	{
		return new Vector3(Mathf.Lerp(a.x, b.x, t), Mathf.Lerp(a.y, b.y, t), Mathf.Lerp(a.z, b.z, t));
	}
}
