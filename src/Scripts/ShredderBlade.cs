using UnityEngine;

/// <summary>
/// Turns on sword cutting for every listed cut area once at Start and leaves it on.
/// </summary>
public class ShredderBlade : MonoBehaviour
{
    public BladeCutArea[] BladeCutAreas;

	void Start ()
	{
	    for (int i = 0; i < BladeCutAreas.Length; i++)
	    {
            BladeCutAreas[i].SetSwordCuttingEnabled(true);
        }
        
	}
}
