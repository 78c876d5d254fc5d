/*
 * Holds an empty utility class and a mutable generic pair whose string form joins both parts with
 * '|'.
 */
using UnityEngine;

/// <summary>
/// Utility class for contaning various general utility functions
/// </summary>
public class UtilityFunctions  {
	
	public UtilityFunctions()
	{
		
	}
	
     void Start ()
     {
    
     }
     
     void Update ()
     {
        
     }

}
public class Tuple<T1, T2>
{
	public static readonly char SEPARATOR = '|';

	private T1 first;
	public T1 First {
		get { return first; }
		set { first = value; }
	}
	private T2 second;
	public T2 Second {
		get { return second; }
		set { second = value; }
	}
	
	public Tuple(T1 f, T2 s)
	{
		first = f;
		second = s;
	}
	
	public static Tuple<Ta, Tb> Create<Ta, Tb>(Ta first, Tb second)
	{
		return new Tuple<Ta,Tb>(first, second);
	}
	
	public override string ToString()
	{
		return string.Format ("{0}{1}{2}", First, Tuple<T1,T2>.SEPARATOR, Second);
	}
	
	public override int GetHashCode ()
	{
		// XORs both parts' hashes; Equals is not overridden.
		return first.GetHashCode () ^ second.GetHashCode ();
	}
	
	
	public static Tuple<string, int> GetCharacterFromString(string values)
	{
		Tuple<string, int> tuple = null;
		if (!string.IsNullOrEmpty(values))
		{
			string[] characterLevelPair = values.Split(Tuple<T1,T2>.SEPARATOR);
			// "Bob|3" gives ("Bob", 3); input with no separator gives null, and a non-numeric
			// level makes int.Parse throw.
			tuple = characterLevelPair.Length > 1 ? new Tuple<string, int>(characterLevelPair[0], int.Parse(characterLevelPair[1])) : null;
		}
		return tuple;
	}
}
